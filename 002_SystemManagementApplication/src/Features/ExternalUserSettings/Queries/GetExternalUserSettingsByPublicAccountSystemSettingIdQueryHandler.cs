/*
 * Lists the per-account values stored for external settings, filtered by a specification built
 * from the query's Id and Val. The handler returns the rows as GetExternalUserSettingResponse
 * objects inside a Result. A null list becomes a failed result, and exceptions are logged and
 * returned as failures rather than rethrown.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.Application.Responses.ExternalUserSettings;
using SystemManagement.Application.Specifications.ExternalSettings;
using SystemManagement.Application.Specifications.ExternalUserSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.ExternalUserSettings.Queries
{
    internal class GetExternalUserSettingsByPublicAccountSystemSettingIdQueryHandler :
        IRequestHandler<GetExternalUserSettingsByPublicAccountSystemSettingIdQuery, Result<List<GetExternalUserSettingResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetExternalUserSettingsByPublicAccountSystemSettingIdQuery> _logger;
        public GetExternalUserSettingsByPublicAccountSystemSettingIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetExternalUserSettingsByPublicAccountSystemSettingIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetExternalUserSettingResponse>>> Handle(GetExternalUserSettingsByPublicAccountSystemSettingIdQuery request,
            CancellationToken cancellationToken)
        {
            try
            {
                // The generic argument asks the repository for response objects instead of
                // SystemPublicAccountSetting entities.
                var response = await _unitOfWork.Repository<SystemPublicAccountSetting>().ListWithSpecAsync<GetExternalUserSettingResponse>
                    (new ExternalUserSettingsByPublicAccountSystemSettingIdSpec(request.Id, request.Val));

                // Only a null list fails; when nothing matches, the caller gets an empty list in a
                // successful result.
                if (response is null)
                {
                    return await Result<List<GetExternalUserSettingResponse>>.FailAsync("An error occurred getting the external system setting");
                }

                return await Result<List<GetExternalUserSettingResponse>>.SuccessAsync(response);
            }
            catch (Exception e)
            {
                // The exception details go to the log; the caller gets only the generic message.
                _logger.LogError(e, "Failed GetExternalSettingByIdQueryHandler");
                return await Result<List<GetExternalUserSettingResponse>>.FailAsync("An error occured fetching external system setting.");
            }
        }
    }
}
