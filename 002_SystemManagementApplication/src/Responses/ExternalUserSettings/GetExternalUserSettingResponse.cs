/*
 * Carries one account's stored value for an external setting, with the setting's names and
 * separate integer, text and bit value slots. PublicAccountId is a string here.
 */
namespace SystemManagement.Application.Responses.ExternalUserSettings;

public class GetExternalUserSettingResponse
{
    public int Id { get; set; }
    public int ExternalSettingId { get; set; }
    public string ExternalSettingInternalName { get; set; }
    public string? ExternalSettingExternalName { get; set; }
    public string PublicAccountId { get; set; }
    public int? IntValue { get; set; }
    public string? VarcharValue { get; set; }
    public bool BitValue { get; set; }
}
