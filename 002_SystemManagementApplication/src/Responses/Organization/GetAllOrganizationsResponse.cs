/*
 * Carries one organization's names, its county, vendor and state flags, and a numeric external
 * identifier alongside an optional formatted identifier.
 */
namespace SystemManagement.Application.Responses.Organization;

public class GetAllOrganizationsResponse
{
    public int Id { get; set; }
    public string? InternalName { get; set; }
    public string? ExternalName { get; set; }
    public bool IsCounty { get; set; }
    public bool IsVendor { get; set; }
    public bool IsState { get; set; }
    public int ExternalIdentifier { get; set; }
    public string? FormattedIdentifier { get; set; }
}
