namespace SystemManagement.Application.Requests.Authentication;

/// <summary>
/// The signed-in user's current password and the new one twice; the new password lasts
/// PasswordExpirationTime days, a year unless the caller says otherwise (the client's NewPassword
/// form leaves it), as long as the seeded admin's first password.
/// </summary>
public class ChangePasswordRequest
{
    public string CurrentPassword { get; set; }
    public string NewPassword { get; set; }
    public string ConfirmPassword { get; set; }
    public int PasswordExpirationTime { get; set; } = 365;
}
