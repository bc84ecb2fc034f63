/*
 * Client for stub registrants, shaped like the stub elections client. It offers a list, a lookup
 * by id, a request for a new registrant id and an add-or-update save, each one POST through
 * PostRequestAsync.
 */
using SystemManagement.Application.Features.StubsRegistrants.Commands;
using SystemManagement.Application.Features.StubsRegistrants.Queries;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class StubsRegistrantsService(HttpClient http) : IStubsRegistrantsService
{
    public async Task<IResult<List<StubsRegistrantResponse>>> GetAll() =>
        await http.PostRequestAsync<Result<List<StubsRegistrantResponse>>>(new GetAllStubsRegistrantsQuery());

    public async Task<IResult<StubsRegistrantResponse>> GetById(int id) =>
        await http.PostRequestAsync<Result<StubsRegistrantResponse>>(new GetStubsRegistrantsByIdQuery(id));

    /// <summary>
    /// Returns the new id as a Result of int, and this class neither stores nor caches it.
    /// </summary>
    public async Task<IResult<int>> GetNewRegistrantId() =>
        await http.PostRequestAsync<Result<int>>(new GetNewRegistrantIdQuery());

    /// <summary>
    /// Saving returns a Result without data.
    /// </summary>
    public async Task<IResult> Save(AddUpdateStubsRegistrantsCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
