/*
 * Carries the single email address sent with a forgot-password request.
 */
namespace SystemManagement.Application.Requests;

public class ForgotPasswordRequest
{
    public string Email { get; set; }
}
