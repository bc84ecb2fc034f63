/*
 * Signs in through the rendered login page, once with the seeded admin's password and once with a
 * wrong one. It then checks what the page leaves behind: the JWT written to localStorage through
 * JS interop, the snackbar message, and where NavigationManager points.
 */
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.Tests.Server;

namespace SystemManagement.Tests.Client;

/// <summary>
/// The client's sign-in page, rendered with bUnit on the real ClientInfrastructure
/// services, whose HttpClient calls the Server in process (ClientContext).
/// </summary>
[Collection(ServerCollection.Name)]
public class LoginTests(ServerFixture server)
{
    private static readonly TimeSpan Wait = ClientContext.Wait;

    [Fact]
    public async Task The_login_page_signs_the_admin_in_and_stores_the_token()
    {
        await using var context = ClientContext.New(server);
        // Read from the server's own configuration, so the test uses whichever seed password the
        // server was given.
        var password = server.Services.GetRequiredService<IConfiguration>()["SeedAdmin:Password"]!;

        var login = ClientContext.SignIn(context, server.AdminLogin, password);

        login.WaitForAssertion(() => Assert.Single(context.JSInterop.Invocations["localStorage.setItem"]), Wait);
        var stored = context.JSInterop.Invocations["localStorage.setItem"].Single().Arguments;
        Assert.Equal(StorageConstants.Tokens.AuthToken, stored[0]);
        // The value is stored JSON-encoded, so it is deserialized first; a JWT has three
        // dot-separated parts.
        Assert.Equal(3, JsonSerializer.Deserialize<string>((string)stored[1]!)!.Split('.').Length);
        Assert.Equal("http://localhost/", context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task A_wrong_password_is_reported_and_nothing_is_stored()
    {
        await using var context = ClientContext.New(server);

        var login = ClientContext.SignIn(context, server.AdminLogin, "not-the-password");

        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        login.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, s => s.Message == "Invalid Credentials."), Wait);
        Assert.Empty(context.JSInterop.Invocations["localStorage.setItem"]);
        // A failed sign-in leaves the browser on the login page.
        Assert.EndsWith("/admin/login", context.Services.GetRequiredService<NavigationManager>().Uri);
    }
}
