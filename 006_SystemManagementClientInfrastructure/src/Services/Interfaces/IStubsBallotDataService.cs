using SystemManagement.Application.Features.StubsBallotData.Commands;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IStubsBallotDataService
{
    Task<IResult<List<StubsBallotDataResponse>>> GetAll();
    Task<IResult<StubsBallotDataResponse>> GetById(int id);
    Task<IResult<List<StubsBallotDataResponse>>> GetByRegistrantId(int registrantId);
    Task<IResult<List<StubsBallotDataResponse>>> GetByElectionId(int electionId);
    Task<IResult<StubsBallotDataResponse>> GetByRegistrantIdAndElectionId(int registrantId, int electionId);
    Task<IResult> Save(AddUpdateStubsBallotDataCommand command);
}
