using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.ClientInfrastructure;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the shared HttpClient (on baseAddress, through the 401 interceptor), local storage,
    /// AuthStateProvider as itself and as AuthenticationStateProvider, IHttpInterceptorManager and
    /// IDictionaryCultureService. The 18 API services are registered by the client's own
    /// AddServices().
    /// </summary>
    public static IServiceCollection AddClientInfrastructure(this IServiceCollection services, string baseAddress)
    {
        services.AddBlazoredLocalStorage();
        services.AddScoped<HttpInterceptorManager>();
        services.AddScoped<IHttpInterceptorManager>(sp => sp.GetRequiredService<HttpInterceptorManager>());
        services.AddScoped(sp => new HttpClient(new HttpInterceptorHandler(sp.GetRequiredService<HttpInterceptorManager>())
        {
            InnerHandler = new HttpClientHandler()
        })
        {
            BaseAddress = new Uri(baseAddress)
        });
        services.AddScoped<AuthStateProvider>();
        services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<AuthStateProvider>());
        services.AddScoped<IDictionaryCultureService, DictionaryCultureService>();
        return services;
    }
}
