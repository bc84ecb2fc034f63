/*
 * Looks up a named setting of a named system and returns it only if it is enabled. The system is
 * found first by internal name, and its SystemId then scopes the setting lookup. Each lookup that
 * finds nothing ends in a failure result naming what was missing. Exceptions are logged and
 * reported with a generic message.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.Links.Queries;

public class GetNorbeNorUrlQuery : IRequest<Result<GetSettingsResponse>>
{
    public GetNorbeNorUrlQuery(string systemInternalName, string systemSettingInternalName)
    {
        SystemInternalName = systemInternalName;
        SystemSettingInternalName = systemSettingInternalName;
    }
    public string SystemInternalName { get; set; }
    public string SystemSettingInternalName { get; set; }
}

internal class GetNorbeNorUrlQueryHandler : IRequestHandler<GetNorbeNorUrlQuery, Result<GetSettingsResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetNorbeNorUrlQuery> _logger;

    public GetNorbeNorUrlQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetNorbeNorUrlQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<GetSettingsResponse>> Handle(GetNorbeNorUrlQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var system = await _unitOfWork.Repository<Domain.Entities.System>()
                .WithSpecAsync(new SystemByInternalNameSpec(request.SystemInternalName));

            // Returns here before the setting lookup, which needs system.SystemId.
            if (system == null)
                return await Result<GetSettingsResponse>.FailAsync($"Unable to find '{request.SystemInternalName}' system.");

            // The spec projects the setting straight into GetSettingsResponse, so IsEnabled is
            // read from the response object.
            var systemSetting = await _unitOfWork.Repository<Domain.Entities.SystemSetting>()
                .WithSpecAsync<GetSettingsResponse>(new SystemSettingBySystemIdAndInternalNameSpec(system.SystemId, request.SystemSettingInternalName));

            // A disabled setting gets the same not-found message as a missing one, so callers
            // cannot tell the two apart.
            if (systemSetting == null || !systemSetting.IsEnabled)
                return await Result<GetSettingsResponse>.FailAsync($"Unable to find '{request.SystemSettingInternalName}' system setting.");

            return await Result<GetSettingsResponse>.SuccessAsync(systemSetting);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetBallotTrackingUrl");
            return Result<GetSettingsResponse>.Fail($"An error has occured fetching the url");
        }
    }
}
