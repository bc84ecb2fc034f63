/*
 * Holds two strings, a token and its refresh token, sent together.
 */
namespace SystemManagement.Application.Responses.Authentication;

public class RefreshTokenRequest
{
    public string Token { get; set; }
    public string RefreshToken { get; set; }
}
