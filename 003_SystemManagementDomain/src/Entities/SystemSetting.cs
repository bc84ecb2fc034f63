using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// A setting of a system; the value sits in the field that fits its type.
/// </summary>
public class SystemSetting : BaseEntity
{
    public int SystemSettingId { get; set; }
    public int FkSystemSettingSystemId { get; set; }
    public string InternalName { get; set; } = null!;
    public string ExternalName { get; set; } = null!;
    public string? VarcharValue { get; set; }
    public int? IntValue { get; set; }
    public bool BitValue { get; set; }
    public bool IsSettingEnabled { get; set; }
    public int? TrackingId { get; set; }
}
