/*
 * A system's menu entry: display names, path, icon and tooltip, an optional parent entry for
 * nesting and an optional permission.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// A menu entry of a system; a null parent makes it a top-level item.
/// </summary>
public class SystemMenuItem : BaseEntity
{
    public int SystemMenuItemId { get; set; }
    public int FkSystemMenuItemSystemId { get; set; }
    /// <summary>
    /// Points at another SystemMenuItem, so entries form a tree through the parent navigation
    /// below.
    /// </summary>
    public int? FkSystemMenuItemSystemMenuItemIdParent { get; set; }
    public int? FkSystemMenuItemSystemPermissionId { get; set; }
    public string? InternalDisplayName { get; set; }
    public string? ExternalDisplayName { get; set; }
    public string? UrlPathLocation { get; set; }
    public string? Icon { get; set; }
    public string? Tooltip { get; set; }
    public int? TrackingId { get; set; }

    public SystemMenuItem? FkSystemMenuItemSystemMenuItemIdParentNavigation { get; set; }
    public SystemPermission? FkSystemMenuItemSystemPermission { get; set; }
}
