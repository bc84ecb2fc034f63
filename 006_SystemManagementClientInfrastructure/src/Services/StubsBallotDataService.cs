/*
 * Client for stub ballot data records. It can list all records, list them by registrant or by
 * election, look up one record by id or by a registrant and election pair, and save a record. Each
 * method is one POST of a query or command through PostRequestAsync, and the Result wrapper is
 * returned as received.
 */
using SystemManagement.Application.Features.StubsBallotData.Commands;
using SystemManagement.Application.Features.StubsBallotData.Queries;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class StubsBallotDataService(HttpClient http) : IStubsBallotDataService
{
    public async Task<IResult<List<StubsBallotDataResponse>>> GetAll() =>
        await http.PostRequestAsync<Result<List<StubsBallotDataResponse>>>(new GetAllStubsBallotDataQuery());

    public async Task<IResult<StubsBallotDataResponse>> GetById(int id) =>
        await http.PostRequestAsync<Result<StubsBallotDataResponse>>(new GetStubsBallotDataByIdQuery(id));

    /// <summary>
    /// Filtering by registrant alone yields a list. Adding an election id in
    /// GetByRegistrantIdAndElectionId narrows the answer to a single response.
    /// </summary>
    public async Task<IResult<List<StubsBallotDataResponse>>> GetByRegistrantId(int registrantId) =>
        await http.PostRequestAsync<Result<List<StubsBallotDataResponse>>>(new GetStubsBallotDataByRegistrantIdQuery(registrantId));

    public async Task<IResult<List<StubsBallotDataResponse>>> GetByElectionId(int electionId) =>
        await http.PostRequestAsync<Result<List<StubsBallotDataResponse>>>(new GetStubsBallotDataByElectionIdQuery(electionId));

    /// <summary>
    /// Argument order matters: the registrant id goes first and the election id second, the same
    /// order the query constructor takes them.
    /// </summary>
    public async Task<IResult<StubsBallotDataResponse>> GetByRegistrantIdAndElectionId(int registrantId, int electionId) =>
        await http.PostRequestAsync<Result<StubsBallotDataResponse>>(new GetStubsBallotDataByRegistrantIdElectionIdQuery(registrantId, electionId));

    /// <summary>
    /// One command type covers both add and update, and the reply carries no data.
    /// </summary>
    public async Task<IResult> Save(AddUpdateStubsBallotDataCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
