namespace SystemManagement.Application.Requests.Identity;

/// <summary>
/// The sign-in form: the account's email and password.
/// </summary>
public class LoginRequest
{
    public string Email { get; set; }
    public string Password { get; set; }
}
