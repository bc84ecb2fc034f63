using SystemManagement.Application.Features.ExternalSettings.Commands;
using SystemManagement.Application.Features.ExternalSettings.Queries;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class ExternalSettingService(HttpClient http) : IExternalSettingService
{
    public async Task<IResult<GetExternalSettingsResponse>> GetById(int settingId) =>
        await http.PostRequestAsync<Result<GetExternalSettingsResponse>>(new GetExternalSettingByIdQuery(settingId));

    public async Task<IResult<List<GetExternalSettingsResponse>>> GetBySystemId(int systemId) =>
        await http.PostRequestAsync<Result<List<GetExternalSettingsResponse>>>(new GetExternalSettingsBySystemIdQuery(systemId));

    public async Task<IResult> Save(AddUpdateExternalSettingsCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
