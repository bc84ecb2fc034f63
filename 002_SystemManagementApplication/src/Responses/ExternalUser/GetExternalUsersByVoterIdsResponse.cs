/*
 * Carries a public account's id, names and login, plus its organisation id and registrant id.
 */
namespace SystemManagement.Application.Responses.ExternalUser;

public class GetExternalUsersByVoterIdsResponse
{
    public int PublicAccountId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Login { get; set; }
    public int AccountOrgId { get; set; }
    public int RegistrantId { get; set; }
}
