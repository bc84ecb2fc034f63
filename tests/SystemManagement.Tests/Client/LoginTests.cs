using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using SystemManagement.Client.Shared;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.Tests.Server;
using InternalLogin = SystemManagement.Client.Pages.Authentication.Internal.Login;

namespace SystemManagement.Tests.Client;

/// <summary>
/// The client's sign-in page and menu, rendered with bUnit on the real ClientInfrastructure
/// services, whose HttpClient calls the Server in process. Local storage runs on bUnit's JS interop.
/// Each test disposes its context asynchronously, as MudBlazor's services require.
/// </summary>
[Collection(ServerCollection.Name)]
public class LoginTests(ServerFixture server)
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    [Fact]
    public async Task The_login_page_signs_the_admin_in_and_stores_the_token()
    {
        await using var context = server.NewClientContext();
        var password = server.Services.GetRequiredService<IConfiguration>()["SeedAdmin:Password"]!;

        var login = SignIn(context, server.AdminLogin, password);

        login.WaitForAssertion(() => Assert.Single(context.JSInterop.Invocations["localStorage.setItem"]), Wait);
        var stored = context.JSInterop.Invocations["localStorage.setItem"].Single().Arguments;
        Assert.Equal(StorageConstants.Tokens.AuthToken, stored[0]);
        Assert.Equal(3, JsonSerializer.Deserialize<string>((string)stored[1]!)!.Split('.').Length);
        Assert.Equal("http://localhost/", context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task A_wrong_password_is_reported_and_nothing_is_stored()
    {
        await using var context = server.NewClientContext();

        var login = SignIn(context, server.AdminLogin, "not-the-password");

        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        login.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, s => s.Message == "Invalid Credentials."), Wait);
        Assert.Empty(context.JSInterop.Invocations["localStorage.setItem"]);
        Assert.EndsWith("/admin/login", context.Services.GetRequiredService<NavigationManager>().Uri);
    }

    [Fact]
    public async Task The_menu_shows_the_admins_items()
    {
        await using var context = server.NewClientContext();
        var admin = await server.CreateAdminClientAsync();
        var token = admin.DefaultRequestHeaders.Authorization!.Parameter!;
        context.JSInterop.Setup<string>("localStorage.getItem", StorageConstants.Tokens.AuthToken).SetResult(JsonSerializer.Serialize(token));

        context.Render<MudPopoverProvider>();
        var menu = context.Render<NavMenu>();

        menu.WaitForAssertion(() =>
        {
            foreach (var item in new[] { "Users", "Roles", "Permissions", "Menu Items", "Value Categories", "Stub Registrants" })
                Assert.Contains(item, menu.Markup);
        }, Wait);
    }

    private static IRenderedComponent<InternalLogin> SignIn(BunitContext context, string email, string password)
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/admin/login");
        var login = context.Render<InternalLogin>();
        login.FindAll("input")[0].Change(email);
        login.FindAll("input")[1].Change(password);
        login.Find("form").Submit();
        return login;
    }
}
