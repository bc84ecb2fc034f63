/*
 * Carries one external account found by id: names, login, disabled and verified flags, last-login
 * and creation times, organization and registrant ids, and an optional tracking id. Both times are
 * non-nullable DateTime values.
 */
using SystemManagement.Application.Features.ExternalUser;

namespace SystemManagement.Application.Responses.ExternalUser;

public class GetExternalUserByIdResponse
{
    public int PublicAccountId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Login { get; set; }
    public bool IsAccountDisabled { get; set; }
    public bool IsVerified { get; set; }
    public DateTime LastLogin { get; set; }
    public DateTime CreatedDatetime { get; set; }
    public int AccountOrgId { get; set; }
    public int RegistrantId { get; set; }
    public int? TrackingId { get; set; }
}
