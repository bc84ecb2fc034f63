using SystemManagement.Application.Features.StubElections.Commands;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IStubsElectionsService
{
    Task<IResult<List<StubsElectionsResponse>>> GetAll();
    Task<IResult<StubsElectionsResponse>> GetById(int id);
    Task<IResult<int>> GetNewElectionId();
    Task<IResult> Save(AddUpdateStubsElectionsCommand command);
}
