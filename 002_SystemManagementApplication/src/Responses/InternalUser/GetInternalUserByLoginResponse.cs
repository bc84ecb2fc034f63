/*
 * Carries an internal account's id, first and last name, and login.
 */
namespace SystemManagement.Application.Responses.InternalUser;

public class GetInternalUserByLoginResponse
{
    public int InternalAccountId { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Login { get; set; }
}
