/*
 * Checks that the program's API, as wired together in the in-process server, refuses
 * unauthenticated calls and answers an admin token.
 */
using System.Net;
using System.Net.Http.Json;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Tests.Server;

/// <summary>
/// The API as the program joins it: token checks.
/// </summary>
[Collection(ServerCollection.Name)]
public class ServerTests(ServerFixture server)
{
    /// <summary>
    /// The same permissions endpoint returns 401 with no token, while the admin's token gets a
    /// successful, non-empty list.
    /// </summary>
    [Fact]
    public async Task An_endpoint_for_users_refuses_a_call_without_a_token_and_answers_the_admin()
    {
        var anonymous = await server.CreateClient().PostAsJsonAsync("api/Permissions/GetAllPermissionsQuery", new { });
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

        var result = await (await server.CreateAdminClientAsync()).PostAsync<Result<List<GetAllPermissionsResponse>>>("api/Permissions/GetAllPermissionsQuery", new { });
        Assert.True(result.Succeeded);
        Assert.NotEmpty(result.Data);
    }
}
