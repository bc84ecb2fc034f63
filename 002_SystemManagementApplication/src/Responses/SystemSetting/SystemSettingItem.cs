/*
 * Carries one system setting: names, owning system, a type string, a data-type enum and a string
 * value. Its enabled flag also reads as "Yes" or "No"; since the flag is a plain bool, it is never
 * "N/A".
 */
using System;

namespace SystemManagement.Application.Responses.SystemSetting;

public class SystemSettingItem
{
    // Core Properties
    public int Id { get; set; }
    public string InternalName { get; set; }
    public string ExternalName { get; set; }
    public int SystemId { get; set; }
    public string Type { get; set; }
    public Features.SystemSettings.SystemSettingsEnums.DataTypes DataType { get; set; }
    public string Value { get; set; }
    public bool IsEnabled { get; set; }

    // Display-Only Properties (Strings)
    public string IsEnabledText => GetBoolString(IsEnabled);

    // Helper Methods
    private string GetBoolString(bool? value) => value.HasValue
        ? (value.Value ? "Yes" : "No")
        : "N/A";
}
