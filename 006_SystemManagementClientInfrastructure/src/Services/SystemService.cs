/*
 * Client for systems and their images: a list of all systems, plus image lookups keyed by system
 * id and image data type. Each request goes through PostRequestAsync.
 */
using SystemManagement.Application.Features.Images.Queries;
using SystemManagement.Application.Features.System.Queries;
using SystemManagement.Application.Features.SystemSettings;
using SystemManagement.Application.Responses.Images;
using SystemManagement.Application.Responses.System;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class SystemService(HttpClient http) : ISystemService
{
    public async Task<IResult<List<GetAllSystemsResponse>>> GetAll() =>
        await http.PostRequestAsync<Result<List<GetAllSystemsResponse>>>(new GetAllSystemsQuery());

    /// <summary>
    /// Not async: it returns GetIconImage's task directly with the type fixed to BackgroundImage,
    /// so both methods send the same query type.
    /// </summary>
    public Task<IResult<GetImageResponse>> GetBackgroundImage(int systemId) =>
        GetIconImage(systemId, SystemSettingsEnums.DataTypes.BackgroundImage);

    /// <summary>
    /// The type argument, a SystemSettingsEnums.DataTypes value, picks which of the system's images
    /// the query asks for.
    /// </summary>
    public async Task<IResult<GetImageResponse>> GetIconImage(int systemId, SystemSettingsEnums.DataTypes type) =>
        await http.PostRequestAsync<Result<GetImageResponse>>(new GetImageBySystemIdQuery(systemId, type));
}
