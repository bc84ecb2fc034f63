using SystemManagement.Application.Features.Role.Commands;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IRoleService
{
    Task<IResult<List<GetRolesBySystemResponse>>> GetBySystem(int systemId);
    Task<IResult<GetRoleByIdResponse>> GetById(int roleId);
    Task<IResult<int>> AddUpdate(AddUpdateRoleCommand command);
}
