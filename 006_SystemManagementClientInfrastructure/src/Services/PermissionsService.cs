/*
 * Client for permissions: lookups by system or by id, plus an add-or-update save. Each is posted
 * as a query or command object through the HttpClient's PostRequestAsync extension, and the Result
 * wrappers come back without further handling here.
 */
using SystemManagement.Application.Features.Permissions.Commands;
using SystemManagement.Application.Features.Permissions.Queries;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class PermissionsService(HttpClient http) : IPermissionsService
{
    public async Task<IResult<List<GetPermissionsBySystemResponse>>> GetBySystem(int systemId) =>
        await http.PostRequestAsync<Result<List<GetPermissionsBySystemResponse>>>(new GetPermissionsBySystemQuery(systemId));

    public async Task<IResult<GetPermissionByIdResponse>> GetById(int permissionId) =>
        await http.PostRequestAsync<Result<GetPermissionByIdResponse>>(new GetPermissionByIdQuery(permissionId));

    /// <summary>
    /// One command both adds and updates. This method forwards it and returns a Result with no
    /// payload.
    /// </summary>
    public async Task<IResult> AddUpdate(AddUpdatePermissionCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
