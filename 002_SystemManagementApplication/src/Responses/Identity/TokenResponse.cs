/*
 * Returns a token, its refresh token and when the refresh token expires.
 */
namespace SystemManagement.Application.Responses.Identity;

public class TokenResponse
{
    public string? Token { get; set; }
    public string? RefreshToken { get; set; }
    public DateTime RefreshTokenExpiryTime { get; set; }
}
