using SystemManagement.Application.Features.InternalSettings.Commands;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IInternalSettingService
{
    Task<IResult<GetInternalSettingsResponse>> GetById(int settingId);
    Task<IResult<List<GetInternalSettingsResponse>>> GetBySystemId(int systemId);
    Task<IResult> Save(AddUpdateInternalSettingsCommand command);
}
