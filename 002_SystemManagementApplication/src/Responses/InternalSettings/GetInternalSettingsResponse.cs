/*
 * Carries one internal setting record with its type, system and tracking fields, plus text forms
 * of its two flags for display.
 */
namespace SystemManagement.Application.Responses.InternalSettings;

public class GetInternalSettingsResponse
{
    public int Id { get; set; }
    public string? InternalName { get; set; }
    public string? ExternalName { get; set; }
    public int SystemId { get; set; }
    public int TypeId { get; set; }
    public string TypeName { get; set; }
    public bool IsEnabled { get; set; }
    public bool IsUserEditable { get; set; }
    public int? TrackingId { get; set; }
    public DateTime? ModifiedDate { get; set; }

    // Display-Only Properties (Strings)
    public string IsEnabledText => GetBoolString(IsEnabled);
    /// <summary>
    /// Both text properties are recomputed on each read; the flags are plain bools, so the helper
    /// yields "Yes" or "No", never "N/A".
    /// </summary>
    public string IsUserEditableText => GetBoolString(IsUserEditable);

    // Helper Methods
    private string GetBoolString(bool? value) => value.HasValue
        ? (value.Value ? "Yes" : "No")
        : "N/A";
}
