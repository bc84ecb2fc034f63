using SystemManagement.Application.Responses.ValueTypes;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IValueTypeService
{
    Task<IResult<List<GetValueTypeResponse>>> GetAll();
}
