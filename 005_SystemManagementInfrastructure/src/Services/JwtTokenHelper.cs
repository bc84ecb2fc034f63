using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Responses.Identity;

namespace SystemManagement.Infrastructure.Services;

/// <summary>
/// Issues and reads the HS256 tokens of both token services. Claim types are written as they are
/// (full ClaimTypes names), which is how the client and the Server read them back.
/// </summary>
internal static class JwtTokenHelper
{
    public const string AccountTypeClaim = "AccountType";
    public const string InternalAccountType = "Internal";
    public const string ExternalAccountType = "External";

    public static TokenResponse CreateToken(JwtConfig config, IEnumerable<Claim> claims)
    {
        var descriptor = new SecurityTokenDescriptor
        {
            Subject = new ClaimsIdentity(claims),
            Expires = DateTime.UtcNow.AddHours(config.ExpireHours),
            SigningCredentials = new SigningCredentials(GetKey(config), SecurityAlgorithms.HmacSha256)
        };

        return new TokenResponse
        {
            Token = new JsonWebTokenHandler().CreateToken(descriptor),
            RefreshToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)),
            RefreshTokenExpiryTime = DateTime.UtcNow.AddDays(7)
        };
    }

    /// <summary>
    /// The account id of a token that is signed with the secret, not expired and of the given
    /// account type; null otherwise.
    /// </summary>
    public static async Task<int?> ReadAccountId(JwtConfig config, string token, string accountType)
    {
        var result = await new JsonWebTokenHandler().ValidateTokenAsync(token, new TokenValidationParameters
        {
            ValidateIssuer = false,
            ValidateAudience = false,
            ValidateLifetime = true,
            IssuerSigningKey = GetKey(config)
        });

        if (!result.IsValid || result.ClaimsIdentity.FindFirst(AccountTypeClaim)?.Value != accountType)
        {
            return null;
        }

        return int.TryParse(result.ClaimsIdentity.FindFirst(ClaimTypes.NameIdentifier)?.Value, out int id) ? id : null;
    }

    private static SymmetricSecurityKey GetKey(JwtConfig config) =>
        new(Encoding.UTF8.GetBytes(config.Secret ?? throw new InvalidOperationException("JwtConfig:Secret is not configured.")));
}
