using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// A setting defined per system for public accounts; each account's value is a
/// SystemPublicAccountSetting.
/// </summary>
public class PublicAccountSystemSetting : BaseEntity
{
    public int PublicAccountSystemSettingId { get; set; }
    public string InternalName { get; set; } = null!;
    public string ExternalName { get; set; } = null!;
    public int FkPublicAccountSystemSettingSystemId { get; set; }
    public int? FkPublicAccountSystemSettingSystemValueTypeId { get; set; }
    public bool IsSettingEnabled { get; set; }
    public bool IsSettingUserEditable { get; set; }
    public int? TrackingId { get; set; }
    public DateTime? ModifiedDate { get; set; }

    public SystemValueType? FkPublicAccountSystemSettingSystemValueType { get; set; }
}
