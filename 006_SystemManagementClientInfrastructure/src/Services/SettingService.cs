/*
 * Client for system settings, with each method posting a query or command through the HttpClient's
 * PostRequestAsync extension. Reads come in two shapes: SystemSettingItem for lookups by system,
 * and GetSettingsResponse for lookup by setting id.
 */
using SystemManagement.Application.Features.SystemSettings.Commands;
using SystemManagement.Application.Features.SystemSettings.Queries;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class SettingService(HttpClient http) : ISettingService
{
    /// <summary>
    /// Needs both the system id and the setting's internal name, and reads back a single item.
    /// </summary>
    public async Task<IResult<SystemSettingItem>> GetBySystemIdAndInternalName(int systemId, string internalName) =>
        await http.PostRequestAsync<Result<SystemSettingItem>>(new GetSettingsBySystemIdAndInternalNameQuery(systemId, internalName));

    public async Task<IResult<GetSettingsResponse>> GetById(int settingId) =>
        await http.PostRequestAsync<Result<GetSettingsResponse>>(new GetSettingByIdQuery(settingId));

    public async Task<IResult<List<SystemSettingItem>>> GetBySystemId(int systemId) =>
        await http.PostRequestAsync<Result<List<SystemSettingItem>>>(new GetSettingsBySystemIdQuery(systemId));

    /// <summary>
    /// Saving returns a Result without data.
    /// </summary>
    public async Task<IResult> Save(AddUpdateSettingsCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
