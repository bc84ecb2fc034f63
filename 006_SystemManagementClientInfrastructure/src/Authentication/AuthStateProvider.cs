using System.Buffers.Text;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Text.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using SystemManagement.ClientInfrastructure.Constants;

namespace SystemManagement.ClientInfrastructure.Authentication;

/// <summary>
/// The user is read from the JWT kept in local storage under StorageConstants.Tokens.AuthToken; the
/// same token goes on the shared HttpClient as the bearer header. No token, an unreadable one or an
/// expired one means signed out.
/// </summary>
public class AuthStateProvider(HttpClient httpClient, ILocalStorageService localStorage) : AuthenticationStateProvider
{
    private static readonly AuthenticationState Anonymous = new(new ClaimsPrincipal(new ClaimsIdentity()));

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var token = await localStorage.GetItemAsync<string>(StorageConstants.Tokens.AuthToken);
        var claims = ReadClaims(token);
        httpClient.DefaultRequestHeaders.Authorization = claims is null ? null : new AuthenticationHeaderValue("Bearer", token);
        return claims is null ? Anonymous : new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "jwt")));
    }

    /// <summary>
    /// Call after storing or removing the token: reads it again and tells the app's
    /// AuthorizeViews and cascading authentication state.
    /// </summary>
    public async Task StateChangedAsync()
    {
        var state = GetAuthenticationStateAsync();
        NotifyAuthenticationStateChanged(state);
        await state;
    }

    public void MarkUserAsLoggedOut()
    {
        httpClient.DefaultRequestHeaders.Authorization = null;
        NotifyAuthenticationStateChanged(Task.FromResult(Anonymous));
    }

    /// <summary>
    /// The claims of the token's payload, an array value giving one claim per item (several
    /// "Permission" claims); null when there is no readable token or its "exp" has passed.
    /// </summary>
    private static List<Claim>? ReadClaims(string? token)
    {
        var parts = token?.Split('.');
        if (parts is not { Length: 3 }) return null;
        try
        {
            using var payload = JsonDocument.Parse(Base64Url.DecodeFromChars(parts[1]));
            var claims = payload.RootElement.EnumerateObject()
                .SelectMany(p => (p.Value.ValueKind == JsonValueKind.Array ? p.Value.EnumerateArray().ToArray() : [p.Value])
                    .Select(v => new Claim(p.Name, v.ValueKind == JsonValueKind.String ? v.GetString()! : v.GetRawText())))
                .ToList();
            var exp = claims.Find(c => c.Type == "exp");
            return exp is not null && long.TryParse(exp.Value, out var seconds) && DateTimeOffset.FromUnixTimeSeconds(seconds) <= DateTimeOffset.UtcNow ? null : claims;
        }
        catch (Exception e) when (e is FormatException or JsonException or InvalidOperationException)
        {
            return null;
        }
    }
}
