using SystemManagement.Application.Features.Permissions.Commands;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IPermissionsService
{
    Task<IResult<List<GetPermissionsBySystemResponse>>> GetBySystem(int systemId);
    Task<IResult<GetPermissionByIdResponse>> GetById(int permissionId);
    Task<IResult> AddUpdate(AddUpdatePermissionCommand command);
}
