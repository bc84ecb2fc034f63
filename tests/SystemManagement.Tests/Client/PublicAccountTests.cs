/*
 * Checks the public account flow against stub voter records seeded through the admin API.
 * Registration must fail on a mismatched detail and succeed once the details match. Sign-in must
 * refuse a wrong password and accept the registered email typed in capitals. The main layout must
 * send no HTTP request while a signed-out visitor is on /register. Success is judged by the single
 * token written to localStorage, the user id in its claims and the navigation to the site root.
 */
using System.Security.Claims;
using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.JsonWebTokens;
using MudBlazor;
using SystemManagement.Client.Shared;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.Tests.Server;
using ExternalLogin = SystemManagement.Client.Pages.Authentication.External.Login;
using Register = SystemManagement.Client.Pages.Authentication.External.Register;

namespace SystemManagement.Tests.Client;

/// <summary>
/// The public account pages /register and /login, rendered with bUnit on the real
/// ClientInfrastructure services against the in-process Server.
/// </summary>
[Collection(ServerCollection.Name)]
public class PublicAccountTests(ServerFixture server)
{
    private static readonly TimeSpan Wait = ClientContext.Wait;

    [Fact]
    public async Task The_register_page_refuses_an_unmatched_voter_record_and_registers_a_matching_one()
    {
        // The returned number is typed into the form's number field, so the only mismatch in the
        // first attempt is the date of birth.
        var number = await (await server.CreateAdminClientAsync()).AddStubRegistrantAsync("Ann", "Lee");
        await using var context = ClientContext.New(server);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        navigation.NavigateTo("/register");
        // The date picker's popover needs its provider.
        context.Render<MudPopoverProvider>();
        var page = context.Render<Register>();

        // Email, password, repeat password, last name, date of birth, number, record type, county.
        var values = new[] { $"{Guid.NewGuid():N}@public.test", "Public#123", "Public#123", "Lee", "1980-05-18", number.ToString(), "Voter", "Adams County" };
        foreach (var (value, i) in values.Select((v, i) => (v, i)))
            page.FindAll("input")[i].Change(value);
        // These adornment buttons reveal the two password fields, which the next assertion sees as
        // inputs of type text.
        page.FindAll(".mud-input-adornment button")[0].Click();
        page.FindAll(".mud-input-adornment button")[1].Click();
        Assert.Equal(new[] { "email", "text", "text" }, page.FindAll("input").Take(3).Select(i => i.GetAttribute("type")));

        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, s => s.Message == "No voter record matches the details given."), Wait);
        Assert.Empty(context.JSInterop.Invocations["localStorage.setItem"]);

        // Only the date of birth changes here, so this second submit shows the refusal above came
        // from that field.
        page.FindAll("input")[4].Change("1980-05-17");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Single(context.JSInterop.Invocations["localStorage.setItem"]), Wait);
        var stored = context.JSInterop.Invocations["localStorage.setItem"].Single().Arguments;
        Assert.Equal(StorageConstants.Tokens.AuthToken, stored[0]);
        Assert.Equal(3, JsonSerializer.Deserialize<string>((string)stored[1]!)!.Split('.').Length);
        Assert.Equal("http://localhost/", navigation.Uri);
    }

    [Fact]
    public async Task The_layout_asks_nothing_of_the_server_for_a_signed_out_visitor_on_the_register_page()
    {
        await using var context = ClientContext.New(server);
        var requests = new List<string>();
        // Replaces the HttpClient the client services get with one whose handler logs each request
        // path. AddAuthorization sets up bUnit's test authorization, which starts signed out.
        context.Services.AddScoped(_ => server.CreateDefaultClient(new RecordingHandler(requests)));
        context.AddAuthorization();
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/register");

        // The layout gets a placeholder body, so any request made on start is the layout's own.
        context.Render<MainLayout>(p => p.Add(l => l.Body, "<p>page</p>"));

        // A signed-out call (the idle-logout setting) would answer 401, on which the client sends
        // the visitor to /admin/logout.
        await Task.Delay(TimeSpan.FromSeconds(2));
        Assert.Empty(requests);
    }

    [Fact]
    public async Task The_login_page_refuses_a_wrong_password_and_signs_the_public_account_in_with_its_email_in_capitals()
    {
        // The account is made through the server's API with an admin client; its Email, Password
        // and Id are used below.
        var account = await (await server.CreateAdminClientAsync()).RegisterPublicAccountAsync();
        await using var context = ClientContext.New(server);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        var snackbar = context.Services.GetRequiredService<ISnackbar>();
        navigation.NavigateTo("/login");
        var page = context.Render<ExternalLogin>();

        page.FindAll("input")[0].Change(account.Email);
        page.FindAll("input")[1].Change("not-the-password");
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Contains(snackbar.ShownSnackbars, s => s.Message == "Invalid Credentials."), Wait);
        Assert.Empty(context.JSInterop.Invocations["localStorage.setItem"]);
        // A refused sign-in stays on /login.
        Assert.EndsWith("/login", navigation.Uri);

        // The email typed in capitals finds the account: text comparisons ignore case.
        page.FindAll("input")[0].Change(account.Email.ToUpperInvariant());
        page.FindAll("input")[1].Change(account.Password);
        page.Find("form").Submit();
        page.WaitForAssertion(() => Assert.Single(context.JSInterop.Invocations["localStorage.setItem"]), Wait);
        var token = JsonSerializer.Deserialize<string>((string)context.JSInterop.Invocations["localStorage.setItem"].Single().Arguments[1]!)!;
        // The token's NameIdentifier claim must be the registered account's id.
        Assert.Equal(account.Id.ToString(), new JsonWebToken(token).GetClaim(ClaimTypes.NameIdentifier).Value);
        Assert.Equal("http://localhost/", navigation.Uri);
    }

    private class RecordingHandler(List<string> paths) : DelegatingHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The lock guards the shared list, since requests can be sent from more than one
            // thread.
            lock (paths) paths.Add(request.RequestUri!.AbsolutePath);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
