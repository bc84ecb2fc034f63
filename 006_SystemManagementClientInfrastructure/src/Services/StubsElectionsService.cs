/*
 * Client for stub elections, posting each query or command through the HttpClient's
 * PostRequestAsync extension. GetNewElectionId reads an int id from the server and is separate
 * from Save, which sends the add-or-update command.
 */
using SystemManagement.Application.Features.StubElections.Commands;
using SystemManagement.Application.Features.StubElections.Queries;
using SystemManagement.Application.Features.StubsElections.Queries;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

/// <summary>
/// The list and save requests are in the Application's StubElections folder, the others in
/// StubsElections.
/// </summary>
public class StubsElectionsService(HttpClient http) : IStubsElectionsService
{
    public async Task<IResult<List<StubsElectionsResponse>>> GetAll() =>
        await http.PostRequestAsync<Result<List<StubsElectionsResponse>>>(new GetAllStubsElectionsQuery());

    public async Task<IResult<StubsElectionsResponse>> GetById(int id) =>
        await http.PostRequestAsync<Result<StubsElectionsResponse>>(new GetStubsElectionsByIdQuery(id));

    /// <summary>
    /// The id comes from the server side; this method only reads it back as a Result of int.
    /// </summary>
    public async Task<IResult<int>> GetNewElectionId() =>
        await http.PostRequestAsync<Result<int>>(new GetNewElectionIdQuery());

    /// <summary>
    /// The save answer has no payload, so Save itself returns no election id.
    /// </summary>
    public async Task<IResult> Save(AddUpdateStubsElectionsCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
