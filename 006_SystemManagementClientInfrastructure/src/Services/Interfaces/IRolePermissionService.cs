using SystemManagement.Application.Features.RolePermissions.Commands;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IRolePermissionService
{
    Task<IResult<List<GetRolePermissionByRoleIdResponse>>> GetByRoleId(int roleId);
    Task<IResult> Save(SaveRolePermissionCommand command);
}
