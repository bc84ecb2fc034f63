using System.Net.Http.Json;
using System.Security.Claims;
using Microsoft.IdentityModel.JsonWebTokens;
using SystemManagement.Application.Features.ExternalUser.Commands;
using SystemManagement.Application.Features.StubsRegistrants.Commands;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Tests.Server;

/// <summary>
/// Calls to the in-process Server's endpoints, as a caller of the API makes them.
/// </summary>
internal static class ApiCalls
{
    /// <summary>
    /// A public account registered through the register endpoint.
    /// </summary>
    public record RegisteredAccount(int Id, int RegistrantId, string Email, string Password, string Token);

    /// <summary>
    /// The id that the newest reset or create-password mail to the address carries.
    /// </summary>
    public static string MailedResetId(this ServerFixture server, string email) => System.Text.RegularExpressions.Regex.Match(
        Directory.GetFiles(server.MailFolder).OrderBy(File.GetLastWriteTimeUtc).Select(File.ReadAllText).Last(text => text.Contains($"<{email}>")),
        @"/ResetPassword\?type=\d&id=([0-9a-f-]+)").Groups[1].Value;

    public static async Task<T> PostAsync<T>(this HttpClient client, string route, object body)
    {
        var response = await client.PostAsJsonAsync(route, body);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    /// <summary>
    /// Adds a NorbeNor stub registrant of the county (Adams County unless named) born 1980-05-17
    /// and returns its registrant number.
    /// </summary>
    public static async Task<int> AddStubRegistrantAsync(this HttpClient admin, string firstName = "Ann", string lastName = "Lee", string county = "Adams County")
    {
        var number = await admin.PostAsync<Result<int>>("api/StubsRegistrants/GetNewRegistrantIdQuery", new { });
        var saved = await admin.PostAsync<Result>("api/StubsRegistrants/AddUpdateStubsRegistrantsCommand", new AddUpdateStubsRegistrantsCommand(
            0, number.Data, firstName, null, lastName, county, "1 Main St", null, "Adamsville", "ST", "12345", new DateTime(1980, 5, 17)));
        Assert.True(saved.Succeeded, string.Join("; ", saved.Messages));
        return number.Data;
    }

    /// <summary>
    /// Registers a public account, with a new email, for a new stub registrant.
    /// </summary>
    public static async Task<RegisteredAccount> RegisterPublicAccountAsync(this HttpClient admin, string firstName = "Ann", string lastName = "Lee")
    {
        var registrantId = await admin.AddStubRegistrantAsync(firstName, lastName);
        var email = $"{Guid.NewGuid():N}@public.test";
        var registered = await admin.PostAsync<Result<TokenResponse>>("api/ExternalUser/RegisterExternalUserCommand", new RegisterExternalUserCommand
        {
            Email = email,
            Password = "Public#123",
            ConfirmPassword = "Public#123",
            LastName = lastName,
            DateOfBirth = new DateTime(1980, 5, 17),
            Number = registrantId.ToString(),
            RecordType = "Voter",
            County = "Adams County"
        });
        Assert.True(registered.Succeeded, string.Join("; ", registered.Messages));
        var id = int.Parse(new JsonWebToken(registered.Data.Token).GetClaim(ClaimTypes.NameIdentifier).Value);
        return new RegisteredAccount(id, registrantId, email, "Public#123", registered.Data.Token!);
    }
}
