/*
 * Carries one internal user's profile as returned to callers: name, email, organization details,
 * API key, MFA setting and type, account-disabled flag and password expiry. It holds only settable
 * properties and has no logic of its own.
 */
using SystemManagement.Application.Features.InternalUser;

namespace SystemManagement.Application.Responses.InternalUser;

public class GetInternalUserResponse
{
    public int Id { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool IsMfaEnabled { get; set; }
    public string Email { get; set; }
    public int OrganizationId { get; set; }
    public string ApiKey { get; set; }
    public bool IsAccountDisabled { get; set; }
    public string OrganizationName { get; set; }
    public bool IsVendorOrganization { get; set; }
    /// <summary>
    /// Nullable, so a user may have no expiration date.
    /// </summary>
    public DateTime? PasswordExpirationDate { get; set; }
    public InternalUserMfaEnums.MfaTypes MfaType { get; set; }
    public bool IsCounty { get; set; }
    public bool IsState { get; set; }
    public string InternalOrganizationName { get; set; }
    public string? LoginUrl { get; set; }
}
