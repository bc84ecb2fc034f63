using SystemManagement.Application.Features.ExternalSettings.Commands;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

/// <summary>
/// Public account settings.
/// </summary>
public interface IExternalSettingService
{
    Task<IResult<GetExternalSettingsResponse>> GetById(int settingId);
    Task<IResult<List<GetExternalSettingsResponse>>> GetBySystemId(int systemId);
    Task<IResult> Save(AddUpdateExternalSettingsCommand command);
}
