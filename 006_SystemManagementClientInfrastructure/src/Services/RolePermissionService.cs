/*
 * Reads a role's permissions and saves them back. Each request object is posted through the
 * HttpClient's PostRequestAsync extension, and the server's Result wrapper is returned as
 * received.
 */
using SystemManagement.Application.Features.RolePermissions.Commands;
using SystemManagement.Application.Features.RolePermissions.Queries;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class RolePermissionService(HttpClient http) : IRolePermissionService
{
    /// <summary>
    /// Returns a list of responses for the given role id.
    /// </summary>
    public async Task<IResult<List<GetRolePermissionByRoleIdResponse>>> GetByRoleId(int roleId) =>
        await http.PostRequestAsync<Result<List<GetRolePermissionByRoleIdResponse>>>(new GetRolePermissionByRoleIdQuery(roleId));

    /// <summary>
    /// The save command is forwarded as given and answered by a Result without data.
    /// </summary>
    public async Task<IResult> Save(SaveRolePermissionCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
