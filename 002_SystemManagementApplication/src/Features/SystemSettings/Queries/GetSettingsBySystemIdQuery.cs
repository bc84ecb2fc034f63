/*
 * Returns all settings of one system as SystemSettingItem objects. The handler lists rows through
 * SystemSettingsBySystemIdSpec projected to GetSettingsResponse, converts each one with
 * SystemSettingsHelper.TransformGetSettingResponse in the order received, and wraps the list in a
 * Result. Exceptions are logged and reported as a failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.Application.Specifications.SystemSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.SystemSettings.Queries
{
    public record GetSettingsBySystemIdQuery(int SystemId) : IRequest<Result<List<SystemSettingItem>>>;


    internal class GetSettingsBySystemIdQueryHandler : IRequestHandler<GetSettingsBySystemIdQuery, Result<List<SystemSettingItem>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetSettingsBySystemIdQuery> _logger;

        public GetSettingsBySystemIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetSettingsBySystemIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }


        public async Task<Result<List<SystemSettingItem>>> Handle(GetSettingsBySystemIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var settingsList = await _unitOfWork
                    .Repository<SystemSetting>()
                    .ListWithSpecAsync<GetSettingsResponse>(new SystemSettingsBySystemIdSpec(request.SystemId));

                // A null list is a failure but an empty list is not: a system with no settings
                // yields a success holding an empty list.
                if (settingsList is null)
                {
                    return await Result<List<SystemSettingItem>>.FailAsync("An error occurred getting the value categories for the system id.");
                }

                List<SystemSettingItem> outputList = new List<SystemSettingItem>();
                // Each response is transformed one by one, so the output keeps the repository's
                // order and count; three responses give three items in the same order.
                foreach (GetSettingsResponse resp in settingsList)
                {
                    outputList.Add(SystemSettingsHelper.TransformGetSettingResponse(resp));
                }

                return await Result<List<SystemSettingItem>>.SuccessAsync(outputList);
            }
            catch (Exception ex)
            {
                // The failure message is fixed, so only the log shows the cause.
                _logger.LogError(ex, "Failed GetSettingsBySystemIdQueryHandler");
                return await Result<List<SystemSettingItem>>.FailAsync("An error occured fetching value categories.");
            }
        }
    }
}
