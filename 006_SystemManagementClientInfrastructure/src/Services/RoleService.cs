/*
 * Client for roles by system or by id, plus an add-or-update. Each is a single POST of a request
 * object through PostRequestAsync.
 */
using SystemManagement.Application.Features.Role.Commands;
using SystemManagement.Application.Features.Role.Queries;
using SystemManagement.Application.Responses.Role;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class RoleService(HttpClient http) : IRoleService
{
    public async Task<IResult<List<GetRolesBySystemResponse>>> GetBySystem(int systemId) =>
        await http.PostRequestAsync<Result<List<GetRolesBySystemResponse>>>(new GetRolesBySystemQuery(systemId));

    public async Task<IResult<GetRoleByIdResponse>> GetById(int roleId) =>
        await http.PostRequestAsync<Result<GetRoleByIdResponse>>(new GetRoleByIdQuery(roleId));

    /// <summary>
    /// Unlike the other saves in these services, this one reads back a Result of int rather than a
    /// bare Result, so callers receive a number along with the success state.
    /// </summary>
    public async Task<IResult<int>> AddUpdate(AddUpdateRoleCommand command) =>
        await http.PostRequestAsync<Result<int>>(command);
}
