using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// An organisation an account belongs to; a county, the state or a vendor.
/// </summary>
public class AccountOrg : BaseEntity
{
    public int AccountOrgId { get; set; }
    public string ExternalName { get; set; } = null!;
    public string? InternalName { get; set; }
    public bool? IsCounty { get; set; }
    public bool? IsState { get; set; }
    public bool? IsVendor { get; set; }
    public int ExternalIdentifier { get; set; }
    public string? FormattedIdentifier { get; set; }
}
