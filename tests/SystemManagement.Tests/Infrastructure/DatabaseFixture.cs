/*
 * Builds the services from in-memory configuration with the same composition calls the program
 * uses. It then drops any database left from before and lets InitializeDatabaseAsync create and
 * seed a new one. The collection definition shares one instance across every class in the Database
 * collection, and DisposeAsync drops the database once they finish. SendAsync and AddAsync each
 * open their own scope, so each call gets a separate context and unit of work.
 */
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.Application;
using SystemManagement.Application.Configurations;
using SystemManagement.Domain.Common;
using SystemManagement.Infrastructure;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Infrastructure.Repositories;

namespace SystemManagement.Tests.Infrastructure;

/// <summary>
/// The Application and Infrastructure composed as the program composes them, on a fresh
/// PostgreSQL database of the tests' own (TEST_CONNECTION, or systemmanagement_tests on
/// 127.0.0.1), created and seeded by InitializeDatabaseAsync.
/// </summary>
public sealed class DatabaseFixture : IAsyncLifetime
{
    /// <summary>
    /// The seeded administrator's credentials, passed to seeding through configuration so that
    /// tests can sign in with them.
    /// </summary>
    public const string AdminLogin = "admin@example.com";
    public const string AdminPassword = "Seed-Admin#2024";

    private const string DefaultConnection =
        "Host=127.0.0.1;Port=5432;Database=systemmanagement_tests;Username=systemmanagement;Password=systemmanagement";

    /// <summary>
    /// Each name serves as both page name and permission prefix, all under system 1.
    /// </summary>
    private static readonly string[] Pages =
    {
        "Users", "Roles", "Permissions", "Menu", "Value Categories", "NorbeNor Stubs", "Internal System Settings", "Public System Settings"
    };

    public IServiceProvider Services { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        var settings = new Dictionary<string, string?>
        {
            ["ConnectionStrings:DefaultConnection"] = Environment.GetEnvironmentVariable("TEST_CONNECTION") ?? DefaultConnection,
            ["JwtConfig:Secret"] = "a test signing secret of more than thirty-two bytes",
            ["JwtConfig:ExpireHours"] = "1",
            ["SeedAdmin:Login"] = AdminLogin,
            ["SeedAdmin:Password"] = AdminPassword,
            ["Mail:FromEmail"] = "noreply@example.com",
            ["Mail:FromName"] = "System Management"
        };
        // Configuration binds list items from numbered keys; index 0, for example, gives
        // PagePermissions:0:PageName = Users.
        for (int i = 0; i < Pages.Length; i++)
        {
            settings[$"PagePermissionMapping:PagePermissions:{i}:PageName"] = Pages[i];
            settings[$"PagePermissionMapping:PagePermissions:{i}:PermissionPrefix"] = Pages[i];
            settings[$"PagePermissionMapping:PagePermissions:{i}:SystemId"] = "1";
        }

        var configuration = new ConfigurationBuilder().AddInMemoryCollection(settings).Build();

        var services = new ServiceCollection();
        services.AddLogging();
        services.AddApplication();
        // AutoMapper profiles are taken from the assembly that holds the Application's
        // DependencyInjection type.
        services.AddAutoMapper(cfg => { }, typeof(DependencyInjection).Assembly);
        services.AddInfrastructure(configuration);
        // A missing section falls back to an empty object, so neither singleton is registered as
        // null.
        services.AddSingleton(configuration.GetSection("PagePermissionMapping").Get<PagePermissionMapping>() ?? new PagePermissionMapping());
        services.AddSingleton(configuration.GetSection("SettingPermissions").Get<SettingPermissions>() ?? new SettingPermissions());
        Services = services.BuildServiceProvider();

        // Dropping first clears a database left by an earlier run that ended without DisposeAsync.
        await DropDatabaseAsync();
        await Services.InitializeDatabaseAsync(configuration);
    }

    public Task DisposeAsync() => DropDatabaseAsync();

    /// <summary>
    /// Sends the request in a scope of its own, as one web request would.
    /// </summary>
    public async Task<TResponse> SendAsync<TResponse>(IRequest<TResponse> request)
    {
        using var scope = Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IMediator>().Send(request);
    }

    public async Task AddAsync<TEntity>(params TEntity[] entities) where TEntity : BaseEntity
    {
        using var scope = Services.CreateScope();
        var unitOfWork = scope.ServiceProvider.GetRequiredService<IUnitOfWork>();
        foreach (var entity in entities)
        {
            await unitOfWork.Repository<TEntity>().AddAsync(entity);
        }

        // All the added entities are committed together in one call.
        await unitOfWork.Commit(CancellationToken.None);
    }

    private async Task DropDatabaseAsync()
    {
        using var scope = Services.CreateScope();
        // EnsureDeletedAsync does nothing when the database does not exist.
        await scope.ServiceProvider.GetRequiredService<SystemManagementContext>().Database.EnsureDeletedAsync();
    }
}

/// <summary>
/// Every test class marked with this collection name shares one DatabaseFixture.
/// </summary>
[CollectionDefinition(Name)]
public class DatabaseCollection : ICollectionFixture<DatabaseFixture>
{
    public const string Name = "Database";
}
