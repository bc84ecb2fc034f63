/*
 * Carries a public account's id, first and last name, and login.
 */
namespace SystemManagement.Application.Responses.ExternalUser;

public class GetExternalUserByRegistrantIdResponse
{
    public int PublicAccountId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Login { get; set; }
}
