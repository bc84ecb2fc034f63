using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Tests.Server;

/// <summary>
/// The Server in process on a database of its own, dropped and created again first so the seed
/// runs (TEST_DB_SUFFIX, when set, is added to its name). PostgreSQL, Azurite and the mail
/// stand-in run as `./start.sh services` starts them.
/// </summary>
public class ServerFixture : WebApplicationFactory<Program>, IAsyncLifetime
{
    private static readonly string Database = "systemmanagement_webtests" + Environment.GetEnvironmentVariable("TEST_DB_SUFFIX");
    private const string PostgreSql = "Host=127.0.0.1;Port=5432;Username=systemmanagement;Password=systemmanagement";

    /// <summary>
    /// Where the mail stand-in writes: MAIL_FOLDER, else .run/mail under the repository root.
    /// </summary>
    public string MailFolder { get; } = Environment.GetEnvironmentVariable("MAIL_FOLDER") is { Length: > 0 } folder
        ? folder
        : Path.Combine(RepositoryRoot(), ".run", "mail");

    public string AdminLogin => Services.GetRequiredService<IConfiguration>()["SeedAdmin:Login"]!;

    public async Task InitializeAsync()
    {
        await using var connection = new NpgsqlConnection($"{PostgreSql};Database=postgres");
        await connection.OpenAsync();
        foreach (var sql in new[] { $"DROP DATABASE IF EXISTS {Database} WITH (FORCE)", $"CREATE DATABASE {Database}" })
        {
            await using var command = new NpgsqlCommand(sql, connection);
            await command.ExecuteNonQueryAsync();
        }
    }

    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    protected override void ConfigureWebHost(IWebHostBuilder builder) =>
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"{PostgreSql};Database={Database}");

    /// <summary>
    /// A client carrying the seeded admin's token, got through the login endpoint.
    /// </summary>
    public async Task<HttpClient> CreateAdminClientAsync()
    {
        var client = CreateClient();
        var configuration = Services.GetRequiredService<IConfiguration>();
        var login = new LoginInternalUserCommand { Username = AdminLogin, Password = configuration["SeedAdmin:Password"]! };
        var response = await client.PostAsJsonAsync("api/InternalUser/LoginInternalUserCommand", login);
        var result = await response.Content.ReadFromJsonAsync<Result<TokenResponse>>();
        Assert.True(result!.Succeeded, string.Join("; ", result.Messages));
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", result.Data.Token);
        return client;
    }

    private static string RepositoryRoot()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(directory.FullName, "SystemManagement.sln")))
            directory = directory.Parent ?? throw new DirectoryNotFoundException("SystemManagement.sln not found above the test output.");
        return directory.FullName;
    }
}

[CollectionDefinition(Name)]
public class ServerCollection : ICollectionFixture<ServerFixture>
{
    public const string Name = "Server";
}
