using SystemManagement.Application.Features.SystemSettings;
using SystemManagement.Application.Responses.Images;
using SystemManagement.Application.Responses.System;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface ISystemService
{
    Task<IResult<List<GetAllSystemsResponse>>> GetAll();
    Task<IResult<GetImageResponse>> GetBackgroundImage(int systemId);
    Task<IResult<GetImageResponse>> GetIconImage(int systemId, SystemSettingsEnums.DataTypes type);
}
