namespace SystemManagement.Application.Requests;

/// <summary>
/// The account's email, the id its reset mail carried and the new password twice; the new password
/// lasts PasswordExpirationTime days, a year unless the caller says otherwise, as ChangePasswordRequest's.
/// </summary>
public class ResetPasswordRequest
{
    public string Email { get; set; }
    public string Id { get; set; }
    public string NewPassword { get; set; }
    public string ConfirmPassword { get; set; }
    public int PasswordExpirationTime { get; set; } = 365;
}
