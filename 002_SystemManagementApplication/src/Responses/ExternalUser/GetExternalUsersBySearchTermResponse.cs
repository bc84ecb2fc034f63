/*
 * Carries one external account matched by a search term, with the same fields as the by-id result:
 * names, login, status flags, login and creation times, and related ids. Both times are
 * non-nullable.
 */
using SystemManagement.Application.Features.ExternalUser;

namespace SystemManagement.Application.Responses.ExternalUser;

public class GetExternalUsersBySearchTermResponse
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
