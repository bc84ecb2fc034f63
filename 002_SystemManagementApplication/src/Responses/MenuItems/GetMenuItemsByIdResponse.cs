/*
 * Plain data shape for one menu item: its system, display names, optional parent and permission
 * (each id paired with a name), URL path, icon and tooltip.
 */
namespace SystemManagement.Application.Responses.MenuItems;

public class GetMenuItemsByIdResponse
{
    public int Id { get; set; }
    public int SystemId { get; set; }
    public string? InternalDisplayName { get; set; }
    public string? ExternalDisplayName { get; set; }
    public int? ParentId { get; set; }
    public string? ParentName { get; set; }
    public int? PermissionId { get; set; }
    public string? PermissionName { get; set; }
    public string? UrlPath { get; set; }
    public string? Icon { get; set; }
    public string? ToolTip { get; set; }
}
