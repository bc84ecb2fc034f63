/*
 * Lists the external user settings that belong to one public account, in the form of the response
 * type. The handler passes the account id to a list specification. It fails only when the
 * repository returns null and otherwise succeeds with whatever list comes back. Exceptions are
 * logged and returned as a generic failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.ExternalUserSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUserSettings.Queries;

/// <summary>
/// Id is the public account's id, not the id of a setting.
/// </summary>
public record GetExternalUserSettingsByPublicAccountIdQuery(int Id) : IRequest<Result<List<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>>;

class GetExternalUserSettingsByPublicAccountIdQueryHandler : IRequestHandler<GetExternalUserSettingsByPublicAccountIdQuery, Result<List<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetExternalUserSettingsByPublicAccountIdQuery> _logger;

    public GetExternalUserSettingsByPublicAccountIdQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetExternalUserSettingsByPublicAccountIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<List<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>> Handle(GetExternalUserSettingsByPublicAccountIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var setting = await _unitOfWork.Repository<SystemPublicAccountSetting>()
            .ListWithSpecAsync<Responses.ExternalUserSettings.GetExternalUserSettingResponse>(new ExternalUserSettingsByPublicAccountIdSpec(request.Id));
            // Only null fails here. An empty list, such as for an account with no settings, goes
            // on to a success with zero items.
            if(setting == null)
            {
                return await Result<List<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>
                .FailAsync("An error occurred getting the external system setting");
            }

            return await Result<List<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>.SuccessAsync(setting);
        }
        catch (Exception exception)
        {
            // Catching every exception keeps the failure inside the Result wrapper; the exception
            // details go only to the log, not to the caller.
            _logger.LogError(exception, "Failed GetExternalSettingByIdQueryHandler");
            return await Result<List<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>.FailAsync("An error occured fetching external system setting.");
        }
        
    }
}
