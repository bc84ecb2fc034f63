/*
 * Client for stub voter alerts offering a list, a single lookup and a save. Each posts a request
 * object through the HttpClient's PostRequestAsync extension and returns the Result wrapper
 * unchanged.
 */
using SystemManagement.Application.Features.StubsVoterAlerts.Commands;
using SystemManagement.Application.Features.StubsVoterAlerts.Queries;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class StubsVoterAlertsService(HttpClient http) : IStubsVoterAlertsService
{
    public async Task<IResult<List<StubsVoterAlertResponse>>> GetAll() =>
        await http.PostRequestAsync<Result<List<StubsVoterAlertResponse>>>(new GetAllStubsVoterAlertsQuery());

    public async Task<IResult<StubsVoterAlertResponse>> GetById(int id) =>
        await http.PostRequestAsync<Result<StubsVoterAlertResponse>>(new GetStubsVoterAlertsByIdQuery(id));

    /// <summary>
    /// Add and update share one command, and the reply has no payload.
    /// </summary>
    public async Task<IResult> Save(AddUpdateStubsVoterAlertsCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
