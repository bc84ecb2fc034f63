/*
 * Fetches one external user setting by its id, in the form of the response type. The handler
 * returns a success wrapping the setting, or a failure when nothing matches. When the lookup
 * throws, it logs the exception and returns a generic failure, so no exception reaches the MediatR
 * caller.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.ExternalUserSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUserSettings.Queries;

public record GetExternalUserSettingByIdQuery(int Id) : IRequest<Result<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>;

class GetExternalUserSettingsByIdQueryHandler : IRequestHandler<GetExternalUserSettingByIdQuery, Result<Responses.ExternalUserSettings.GetExternalUserSettingResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetExternalUserSettingByIdQuery> _logger;

    public GetExternalUserSettingsByIdQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetExternalUserSettingByIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<Responses.ExternalUserSettings.GetExternalUserSettingResponse>> Handle(GetExternalUserSettingByIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The generic argument asks for the match as a GetExternalUserSettingResponse rather
            // than as the entity, and ExternalUserSettingByIdSpec holds the id filter.
            var setting = await _unitOfWork.Repository<SystemPublicAccountSetting>()
            .WithSpecAsync<Responses.ExternalUserSettings.GetExternalUserSettingResponse>(new ExternalUserSettingByIdSpec(request.Id));
            // An id with no matching row produces this failure message rather than a success
            // carrying null data.
            if(setting == null)
            {
                return await Result<Responses.ExternalUserSettings.GetExternalUserSettingResponse>
                .FailAsync("An error occurred getting the external system setting");
            }

            return await Result<Responses.ExternalUserSettings.GetExternalUserSettingResponse>.SuccessAsync(setting);
        }
        catch (Exception exception)
        {
            // The exception details go only to the log; the caller gets a fixed message.
            _logger.LogError(exception, "Failed GetExternalSettingByIdQueryHandler");
            return await Result<Responses.ExternalUserSettings.GetExternalUserSettingResponse>.FailAsync("An error occured fetching external system setting.");
        }
        
    }
}
