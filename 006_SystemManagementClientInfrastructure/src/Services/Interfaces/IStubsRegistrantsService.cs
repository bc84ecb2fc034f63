using SystemManagement.Application.Features.StubsRegistrants.Commands;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IStubsRegistrantsService
{
    Task<IResult<List<StubsRegistrantResponse>>> GetAll();
    Task<IResult<StubsRegistrantResponse>> GetById(int id);
    Task<IResult<int>> GetNewRegistrantId();
    Task<IResult> Save(AddUpdateStubsRegistrantsCommand command);
}
