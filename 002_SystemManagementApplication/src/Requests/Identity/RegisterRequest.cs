namespace SystemManagement.Application.Requests.Identity;

/// <summary>
/// The public registration form: the voter record to match and the new account's credentials.
/// </summary>
public class RegisterRequest
{
    public string Email { get; set; }
    public string Password { get; set; }
    public string ConfirmPassword { get; set; }
    public string LastName { get; set; }
    public DateTime? DateOfBirth { get; set; }
    public string Number { get; set; }
    public string RecordType { get; set; }
    public string County { get; set; }
}
