/*
 * Fetches one system setting by its own Id through a MediatR query, with the repository spec
 * projecting it straight into GetSettingsResponse. Unlike the other setting queries here, the
 * response goes back as is, without passing through SystemSettingsHelper.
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
    public record GetSettingByIdQuery(int Id) : IRequest<Result<GetSettingsResponse>>;


    internal class GetSettingByIdQueryHandler : IRequestHandler<GetSettingByIdQuery, Result<GetSettingsResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetSettingByIdQuery> _logger;


        public GetSettingByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetSettingByIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }


        public async Task<Result<GetSettingsResponse>> Handle(
            GetSettingByIdQuery request,
            CancellationToken cancellationToken)
        {
            try
            {
                var setting = await _unitOfWork
                    .Repository<SystemSetting>()
                    .WithSpecAsync<GetSettingsResponse>(new SystemSettingByIdSpec(request.Id));

                // An unknown Id is reported as a failure Result rather than a success with null
                // data. Callers therefore see a missing setting and a failed lookup the same way,
                // differing only in message.
                if (setting is null)
                {
                    return await Result<GetSettingsResponse>.FailAsync("An error occurred getting the system setting");
                }

                return await Result<GetSettingsResponse>.SuccessAsync(setting);
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the handler name and turned into a failure Result
                // instead of propagating to the MediatR caller.
                _logger.LogError(ex, "Failed GetSettingByIdQueryHandler");
                return await Result<GetSettingsResponse>.FailAsync("An error occured fetching system setting.");
            }
        }
    }
}
