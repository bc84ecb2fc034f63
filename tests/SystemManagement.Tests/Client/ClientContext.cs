using System.Text.Json;
using Bunit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using MudBlazor.Services;
using SystemManagement.Client;
using SystemManagement.ClientInfrastructure;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.Tests.Server;
using InternalLogin = SystemManagement.Client.Pages.Authentication.Internal.Login;

namespace SystemManagement.Tests.Client;

/// <summary>
/// bUnit contexts with the client's services as Program registers them, whose HttpClient calls the
/// in-process Server. Local storage runs on bUnit's JS interop. Dispose each context
/// asynchronously, as MudBlazor's services require.
/// </summary>
internal static class ClientContext
{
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
}
