/*
 * Two MediatR query handlers read PublicAccountSystemSetting rows through the unit of work's
 * generic repository. A specification selects the rows and shapes them into
 * GetExternalSettingsResponse. One handler returns a single setting by its id, and the other
 * returns every setting for a system id. Both wrap the outcome in Result. A null from the
 * repository becomes a failure message, and any exception is logged and turned into a generic
 * failure. No exception reaches the caller.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.Application.Specifications.ExternalSettings;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.ExternalSettings.Queries
{
    /// <summary>
    /// The Id is passed unchanged to ExternalSettingByIdSpec, which decides which row matches.
    /// </summary>
    public record GetExternalSettingByIdQuery(int Id) : IRequest<Result<GetExternalSettingsResponse>>;

    internal class GetExternalSettingByIdQueryHandler :
        IRequestHandler<GetExternalSettingByIdQuery, Result<GetExternalSettingsResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetExternalSettingByIdQuery> _logger;
        public GetExternalSettingByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetExternalSettingByIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<GetExternalSettingsResponse>> Handle(GetExternalSettingByIdQuery request,
            CancellationToken cancellationToken)
        {
            try
            {
                // WithSpecAsync returns the projected response type rather than the entity, so no
                // mapping step follows.
                var response = await _unitOfWork.Repository<PublicAccountSystemSetting>().WithSpecAsync<GetExternalSettingsResponse>
                    (new ExternalSettingByIdSpec(request.Id));

                if (response is null)
                {
                    // A missing row is reported as a failed Result, not as an exception or a null
                    // payload, so callers must check the Result's status.
                    return await Result<GetExternalSettingsResponse>.FailAsync("An error occurred getting the external system setting");
                }

                return await Result<GetExternalSettingsResponse>.SuccessAsync(response);
            }
            catch (Exception e)
            {
                // The full exception is written only to the log.
                _logger.LogError(e, "Failed GetExternalSettingByIdQueryHandler");
                // The caller gets only this fixed message, with no exception details.
                return await Result<GetExternalSettingsResponse>.FailAsync("An error occured fetching external system setting.");
            }
        }
    }

    /// <summary>
    /// Handled in the same way as the single-item query above, but returns a list.
    /// </summary>
    public record GetExternalSettingsBySystemIdQuery(int SystemId) : IRequest<Result<List<GetExternalSettingsResponse>>>;

    internal class GetExternalSettingsBySystemIdQueryHandler :
        IRequestHandler<GetExternalSettingsBySystemIdQuery, Result<List<GetExternalSettingsResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetExternalSettingsBySystemIdQuery> _logger;
        public GetExternalSettingsBySystemIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetExternalSettingsBySystemIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetExternalSettingsResponse>>> Handle(GetExternalSettingsBySystemIdQuery request,
            CancellationToken cancellationToken)
        {
            try
            {
                // ListWithSpecAsync runs ExternalSettingsBySystemIdSpec and projects each matching
                // row into a response.
                var response = await _unitOfWork.Repository<PublicAccountSystemSetting>().ListWithSpecAsync<GetExternalSettingsResponse>
                    (new ExternalSettingsBySystemIdSpec(request.SystemId));

                // Only a null list counts as failure here, so a system id with no settings gives a
                // successful Result holding an empty list.
                if (response is null)
                {
                    return await Result<List<GetExternalSettingsResponse>>.FailAsync("An error occurred getting the external settings for the system id.");
                }

                return await Result<List<GetExternalSettingsResponse>>.SuccessAsync(response);
            }
            catch (Exception e)
            {
                // As in the handler above, the exception is logged and the caller gets a fixed
                // failure message.
                _logger.LogError(e, "Failed GetExternalSettingsBySystemIdQueryHandler");
                return await Result<List<GetExternalSettingsResponse>>.FailAsync("An error occured fetching external settings for system.");
            }
        }
    }
}
