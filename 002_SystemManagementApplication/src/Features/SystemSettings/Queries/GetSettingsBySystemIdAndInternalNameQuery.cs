/*
 * Looks up a single setting of one system by its internal name and returns it converted into a
 * SystemSettingItem. The handler lets SystemSettingBySystemIdAndInternalNameSpec match the row and
 * project it to GetSettingsResponse, then passes it to
 * SystemSettingsHelper.TransformGetSettingResponse. A missing row or any exception becomes a
 * failure Result.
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
	/// <summary>
	/// Id goes into the spec together with InternalName, and the pair selects the setting.
	/// </summary>
	public record GetSettingsBySystemIdAndInternalNameQuery(int Id, string InternalName) : IRequest<Result<SystemSettingItem>>;


	internal class GetSettingsBySystemIdAndInternalNameQueryHandler : IRequestHandler<GetSettingsBySystemIdAndInternalNameQuery, Result<SystemSettingItem>>
	{
		private readonly IUnitOfWork _unitOfWork;
		private readonly ILogger<GetSettingsBySystemIdAndInternalNameQuery> _logger;


		public GetSettingsBySystemIdAndInternalNameQueryHandler(
            IUnitOfWork unitOfWork,
            ILogger<GetSettingsBySystemIdAndInternalNameQuery> logger)
		{
			_unitOfWork = unitOfWork;
			_logger = logger;
		}


        public async Task<Result<SystemSettingItem>> Handle(
            GetSettingsBySystemIdAndInternalNameQuery request,
            CancellationToken cancellationToken)
        {
            try
            {
                var setting = await _unitOfWork
                    .Repository<SystemSetting>()
                    .WithSpecAsync<GetSettingsResponse>(new SystemSettingBySystemIdAndInternalNameSpec(request.Id, request.InternalName));

                if (setting is null)
                {
                    return await Result<SystemSettingItem>.FailAsync("An error occurred getting the system setting");
                }

                // The transform runs only after the null check, so the helper never receives null
                // from this handler.
                return await Result<SystemSettingItem>.SuccessAsync(SystemSettingsHelper.TransformGetSettingResponse(setting));
            }
            catch (Exception ex)
            {
                // Errors from the query and from the helper alike are logged and reported with the
                // same fixed message.
                _logger.LogError(ex, "Failed GetSettingsBySystemIdAndInternalNameQueryHandler");
                return await Result<SystemSettingItem>.FailAsync("An error occured fetching system setting.");
            }
        }
    }
}
