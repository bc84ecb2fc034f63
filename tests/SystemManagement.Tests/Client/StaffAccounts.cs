using MediatR;
using Microsoft.Extensions.DependencyInjection;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Requests;
using SystemManagement.Infrastructure.Contexts;
using SystemManagement.Tests.Server;

namespace SystemManagement.Tests.Client;

/// <summary>
/// Staff accounts for the page tests, made through the Server's own requests: added as the Add
/// user page adds them, then given a password as the create-password link would.
/// </summary>
internal static class StaffAccounts
{
    /// <summary>
    /// Sends the request in a scope of its own, as one API call would.
    /// </summary>
    public static async Task<T> SendAsync<T>(ServerFixture server, IRequest<T> request)
    {
        using var scope = server.Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IMediator>().Send(request);
    }

    /// <summary>
    /// A new account in organisation 1 with the roles and a password that lasts 30 days; its id.
    /// </summary>
    public static async Task<int> AddAsync(ServerFixture server, string email, string firstName, string lastName, string password, params int[] roleIds)
    {
        var added = await SendAsync(server, new AddInternalUserCommand
        {
            Email = email, FirstName = firstName, LastName = lastName, OrganizationId = 1, RoleIds = [.. roleIds]
        });
        Assert.True(added.Succeeded, string.Join("; ", added.Messages));
        Assert.True((await SendAsync(server, new InternalSendResetPasswordEmailCommand(added.Data.Id, "http://localhost", true))).Succeeded);
        var reset = await SendAsync(server, new ResetInternalUserPasswordCommand(new ResetPasswordRequest
        {
            Email = email, Id = server.MailedResetId(email), NewPassword = password, ConfirmPassword = password, PasswordExpirationTime = 30
        }));
        Assert.True(reset.Succeeded, string.Join("; ", reset.Messages));
        return added.Data.Id;
    }

    public static async Task<string> TokenAsync(ServerFixture server, string email, string password)
    {
        var login = await SendAsync(server, new LoginInternalUserCommand { Username = email, Password = password });
        Assert.True(login.Succeeded, string.Join("; ", login.Messages));
        return login.Data.Token!;
    }

    /// <summary>
    /// Reads or changes the Server's database directly, for what no page or request does.
    /// </summary>
    public static async Task<T> WithDatabaseAsync<T>(ServerFixture server, Func<SystemManagementContext, Task<T>> action)
    {
        using var scope = server.Services.CreateScope();
        var database = scope.ServiceProvider.GetRequiredService<SystemManagementContext>();
        var result = await action(database);
        await database.SaveChangesAsync();
        return result;
    }
}
