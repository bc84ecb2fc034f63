/*
 * Client-side access to internal settings. Each method wraps its argument in a query or command
 * object and passes it to the HttpClient's PostRequestAsync extension, reading the reply as a
 * Result wrapper. The class holds no state beyond the injected HttpClient.
 */
using SystemManagement.Application.Features.InternalSettings.Commands;
using SystemManagement.Application.Features.InternalSettings.Queries;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class InternalSettingService(HttpClient http) : IInternalSettingService
{
    /// <summary>
    /// A single setting comes back as a Result of one response. GetBySystemId below uses the same
    /// response type inside a list.
    /// </summary>
    public async Task<IResult<GetInternalSettingsResponse>> GetById(int settingId) =>
        await http.PostRequestAsync<Result<GetInternalSettingsResponse>>(new GetInternalSettingByIdQuery(settingId));

    public async Task<IResult<List<GetInternalSettingsResponse>>> GetBySystemId(int systemId) =>
        await http.PostRequestAsync<Result<List<GetInternalSettingsResponse>>>(new GetInternalSettingsBySystemIdQuery(systemId));

    /// <summary>
    /// Saving reads back a plain Result with no data, so callers get only a success or failure
    /// wrapper.
    /// </summary>
    public async Task<IResult> Save(AddUpdateInternalSettingsCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
