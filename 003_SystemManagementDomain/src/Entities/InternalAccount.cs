/*
 * Staff account row: login, name, salted password hash with an optional expiry date, MFA flag and
 * secret, reset id, and links to its organization and roles, all configured in
 * SystemManagementContext.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class InternalAccount : BaseEntity
{
    public int InternalAccountId { get; set; }
    public string Login { get; set; } = null!;
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string? ApiKey { get; set; }
    public string PasswordHash { get; set; } = null!;
    public string PasswordSalt { get; set; } = null!;
    public DateTime? PasswordExpirationDate { get; set; }
    public DateTime CreatedDatetime { get; set; }
    public DateTime LastLogin { get; set; }
    public int FkInternalAccountAccountOrgId { get; set; }
    public int? TrackingId { get; set; }
    public bool? IsAccountDisabled { get; set; }
    public bool? IsMfaEnabled { get; set; }
    public string? MfaSecret { get; set; }
    public string? ResetPasswordId { get; set; }

    /// <summary>
    /// The int key makes this link required; null! only quiets the nullable warning until EF loads
    /// it.
    /// </summary>
    public AccountOrg FkInternalAccountAccountOrg { get; set; } = null!;
    /// <summary>
    /// Starts empty, so roles can be added without a null check.
    /// </summary>
    public ICollection<InternalAccountRole> InternalAccountRoles { get; set; } = new List<InternalAccountRole>();
}
