/*
 * Defines an internal account setting of one system: internal and external names, the owning
 * system's id, an optional value type, enabled and user-editable flags, and a change date.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// A setting defined per system for internal accounts.
/// </summary>
public class InternalAccountSystemSetting : BaseEntity
{
    public int InternalAccountSystemSettingId { get; set; }
    public string InternalName { get; set; } = null!;
    public string ExternalName { get; set; } = null!;
    public int FkInternalAccountSystemSettingSystemId { get; set; }
    /// <summary>
    /// Nullable, so a setting need not have a value type.
    /// </summary>
    public int? FkInternalAccountSystemSettingSystemValueTypeId { get; set; }
    public bool IsSettingEnabled { get; set; }
    public bool IsSettingUserEditable { get; set; }
    public int? TrackingId { get; set; }
    public DateTime? ModifiedDate { get; set; }

    public SystemValueType? FkInternalAccountSystemSettingSystemValueType { get; set; }
}
