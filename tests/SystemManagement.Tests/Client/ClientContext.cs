using Bunit;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor.Services;
using SystemManagement.Client;
using SystemManagement.ClientInfrastructure;
using SystemManagement.Tests.Server;

namespace SystemManagement.Tests.Client;

internal static class ClientContext
{
    /// <summary>
    /// A bUnit context with the client's services as Program registers them, whose HttpClient
    /// calls the in-process Server. Local storage runs on bUnit's JS interop.
    /// </summary>
    public static BunitContext NewClientContext(this ServerFixture server)
    {
        var context = new BunitContext();
        context.JSInterop.Mode = JSRuntimeMode.Loose;
        context.Services.AddClientInfrastructure(server.ClientOptions.BaseAddress.ToString());
        context.Services.AddScoped(_ => server.CreateClient());
        context.Services.AddServices();
        context.Services.AddAuthorizationCore(DependencyInjection.RegisterPermissionClaims);
        context.Services.AddMudServices();
        return context;
    }
}
