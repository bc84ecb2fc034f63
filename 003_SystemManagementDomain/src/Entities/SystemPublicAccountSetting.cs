/*
 * Stores one account's value in the integer, text or bit column.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// One public account's value of a PublicAccountSystemSetting.
/// </summary>
public class SystemPublicAccountSetting : BaseEntity
{
    public int SystemPublicAccountSettingId { get; set; }
    public int FkSystemPublicAccountSettingPublicAccountSystemSettingId { get; set; }
    public int FkSystemPublicAccountSettingPublicAccountId { get; set; }
    public int? IntValue { get; set; }
    public string? VarcharValue { get; set; }
    /// <summary>
    /// Not nullable, so every row carries a bit value even when the integer or text column holds
    /// the actual value.
    /// </summary>
    public bool BitValue { get; set; }

    public PublicAccountSystemSetting FkSystemPublicAccountSettingPublicAccountSystemSetting { get; set; } = null!;
}
