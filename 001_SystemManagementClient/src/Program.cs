/*
 * Starts the WebAssembly client: mounts App on the #app element, registers the client services,
 * authorization built from the permission claims, and MudBlazor services, then builds and runs the
 * host.
 */
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using MudBlazor.Services;
using SystemManagement.ClientInfrastructure;

namespace SystemManagement.Client;

public class Program
{
    public static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        builder.RootComponents.Add<App>("#app");

        // The Server serves this client, so the API is on the same origin.
        builder.Services.AddClientInfrastructure(builder.HostEnvironment.BaseAddress);
        builder.Services.AddServices();
        builder.Services.AddAuthorizationCore(DependencyInjection.RegisterPermissionClaims);
        builder.Services.AddMudServices();

        await builder.Build().RunAsync();
    }
}
