/*
 * Public account row: like InternalAccount it has a login, name, password hash and reset id, but
 * it has a verification flag and no salt, expiry or MFA fields.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class PublicAccount : BaseEntity
{
    public int PublicAccountId { get; set; }
    public string Login { get; set; } = null!;
    public string? FirstName { get; set; }
    public string? LastName { get; set; }
    public string PasswordHash { get; set; } = null!;
    public bool? IsAccountDisabled { get; set; }
    public bool? IsVerified { get; set; }
    public DateTime? LastLogin { get; set; }
    public DateTime? CreatedDatetime { get; set; }
    /// <summary>
    /// Nullable, so a public account may exist without an organization.
    /// </summary>
    public int? FkPublicAccountAccountOrgId { get; set; }
    /// <summary>
    /// The voter-registration id of the account holder; no entity here holds it.
    /// </summary>
    public int FkPublicAccountRegistrantId { get; set; }
    public int? TrackingId { get; set; }
    public string? ResetPasswordId { get; set; }
}
