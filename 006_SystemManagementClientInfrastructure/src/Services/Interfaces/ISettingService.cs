using SystemManagement.Application.Features.SystemSettings.Commands;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

/// <summary>
/// System settings.
/// </summary>
public interface ISettingService
{
    Task<IResult<SystemSettingItem>> GetBySystemIdAndInternalName(int systemId, string internalName);
    Task<IResult<GetSettingsResponse>> GetById(int settingId);
    Task<IResult<List<SystemSettingItem>>> GetBySystemId(int systemId);
    Task<IResult> Save(AddUpdateSettingsCommand command);
}
