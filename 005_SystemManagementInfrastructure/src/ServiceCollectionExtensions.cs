using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Services;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Infrastructure.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Infrastructure.Seed;
using SystemManagement.Infrastructure.Services;

namespace SystemManagement.Infrastructure;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the database (ConnectionStrings:DefaultConnection), the unit of work and
    /// repositories, the current user and the token services (JwtConfig section). IMapper is
    /// registered by the host.
    /// </summary>
    public static IServiceCollection AddInfrastructure(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddDbContext<SystemManagementContext>(options =>
            options.UseNpgsql(configuration.GetConnectionString("DefaultConnection")));
        services.AddScoped<IUnitOfWork, UnitOfWork>();
        services.AddScoped(typeof(IRepositoryAsync<>), typeof(RepositoryAsync<>));
        services.AddHttpContextAccessor();
        services.AddScoped<ICurrentUserService, CurrentUserService>();
        services.AddScoped<IInternalTokenService, InternalTokenService>();
        services.AddScoped<IExternalTokenService, ExternalTokenService>();
        services.AddSingleton(configuration.GetSection("JwtConfig").Get<JwtConfig>() ?? new JwtConfig());
        return services;
    }

    /// <summary>
    /// Creates the schema when the database has none, and only then seeds it.
    /// </summary>
    public static async Task InitializeDatabaseAsync(this IServiceProvider services, IConfiguration configuration)
    {
        var seeder = new DatabaseSeeder(configuration);
        using var scope = services.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<SystemManagementContext>();
        if (await dbContext.Database.EnsureCreatedAsync())
        {
            await seeder.SeedAsync(dbContext);
        }
    }
}
