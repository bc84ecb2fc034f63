using System.Text.Json;
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MudBlazor;
using MudBlazor.Services;
using SystemManagement.Application.Responses.System;
using SystemManagement.Client;
using SystemManagement.ClientInfrastructure;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Tests.Server;
using InternalLogin = SystemManagement.Client.Pages.Authentication.Internal.Login;

namespace SystemManagement.Tests.Client;

/// <summary>
/// bUnit contexts on the client's services as Program registers them, with the in-process Server's
/// HttpClient, and the few steps the page tests share.
/// </summary>
internal static class ClientContext
{
    public static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

    public static BunitContext New(ServerFixture server)
    {
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddClientInfrastructure(server.ClientOptions.BaseAddress.ToString());
        context.Services.AddScoped(_ => server.CreateClient());
        context.Services.AddServices();
        context.Services.AddAuthorizationCore(DependencyInjection.RegisterPermissionClaims);
        // bUnit puts a placeholder in first, which AddAuthorizationCore leaves; pages that check
        // a policy need the real service.
        context.Services.Replace(ServiceDescriptor.Transient<IAuthorizationService, DefaultAuthorizationService>());
        context.Services.AddMudServices();
        return context;
    }

    /// <summary>
    /// A context whose local storage holds the token, so its user is signed in.
    /// </summary>
    public static BunitContext SignedIn(ServerFixture server, string token)
    {
        var context = New(server);
        context.JSInterop.Setup<string>("localStorage.getItem", StorageConstants.Tokens.AuthToken).SetResult(JsonSerializer.Serialize(token));
        return context;
    }

    /// <summary>
    /// Fills the sign-in page's email and password and submits it.
    /// </summary>
    public static IRenderedComponent<InternalLogin> SignIn(BunitContext context, string email, string password)
    {
        context.Services.GetRequiredService<NavigationManager>().NavigateTo("/admin/login");
        var login = context.Render<InternalLogin>();
        login.FindAll("input")[0].Change(email);
        login.FindAll("input")[1].Change(password);
        login.Find("form").Submit();
        return login;
    }

    /// <summary>
    /// A context signed in as the seeded admin: the admin's token is in local storage, where
    /// AuthStateProvider reads it and puts it on the HttpClient.
    /// </summary>
    public static async Task<BunitContext> NewAdminAsync(ServerFixture server)
    {
        var admin = await server.CreateAdminClientAsync();
        var context = SignedIn(server, admin.DefaultRequestHeaders.Authorization!.Parameter!);
        await context.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();
        return context;
    }

    /// <summary>
    /// Renders the providers that selects and dialogs need, then the page with system 1 picked in
    /// its system select once the systems are loaded.
    /// </summary>
    public static async Task<(IRenderedComponent<TPage> Page, IRenderedComponent<MudDialogProvider> Dialogs)> RenderWithSystemAsync<TPage>(this BunitContext context)
        where TPage : class, IComponent
    {
        context.Render<MudPopoverProvider>();
        var dialogs = context.Render<MudDialogProvider>();
        var page = context.Render<TPage>();
        var systems = await context.Services.GetRequiredService<ISystemService>().GetAll();
        page.WaitForAssertion(() => Assert.False(page.FindComponent<MudSelect<GetAllSystemsResponse>>().Instance.Disabled), Wait);
        var select = page.FindComponent<MudSelect<GetAllSystemsResponse>>();
        await page.InvokeAsync(() => select.Instance.ValueChanged.InvokeAsync(systems.Data.Single(s => s.Id == 1)));
        return (page, dialogs);
    }

    public static IElement Button<T>(this IRenderedComponent<T> fragment, string text) where T : IComponent =>
        fragment.FindAll("button").Single(b => b.TextContent.Trim().Equals(text, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The input of the MudBlazor field with this label.
    /// </summary>
    public static IElement Field<T>(this IRenderedComponent<T> fragment, string label) where T : IComponent =>
        fragment.FindAll(".mud-input-control").Single(c => c.QuerySelector("label")?.TextContent.Trim() == label).QuerySelector("input")!;

    /// <summary>
    /// The table row holding this text.
    /// </summary>
    public static IElement Row<T>(this IRenderedComponent<T> fragment, string text) where T : IComponent =>
        fragment.FindAll("tbody tr").Single(r => r.TextContent.Contains(text));

    /// <summary>
    /// Opens a dialog with a button of the page and waits until it has loaded (its Save enabled).
    /// </summary>
    public static void OpenDialog(this IRenderedComponent<MudDialogProvider> dialogs, IElement button)
    {
        button.Click();
        dialogs.WaitForAssertion(() => Assert.False(dialogs.Button("Save").HasAttribute("disabled")), Wait);
    }

    public static ISnackbar Snackbar(this BunitContext context) => context.Services.GetRequiredService<ISnackbar>();
}
