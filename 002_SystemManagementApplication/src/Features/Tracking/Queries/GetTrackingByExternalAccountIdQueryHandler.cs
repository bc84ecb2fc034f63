/*
 * Returns the tracking record for an external public account, creating it on first request. The
 * handler first looks for an existing SystemTracking row by the request's external account id. If
 * none exists, it loads the PublicAccount, has SystemTrackingHelper set up tracking for that
 * account, and then queries again. A missing account or a second miss ends as a failed result. Any
 * exception is logged and returned as a failure. Results use the synchronous Success and Fail
 * factories rather than the async ones.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Tracking;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Specifications.Tracking;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Tracking.Queries;

internal class GetTrackingByExternalAccountIdQueryHandler(IUnitOfWork unitOfWork,
    ILogger<GetTrackingByExternalAccountIdQuery> logger) :
    IRequestHandler<GetTrackingByExternalAccountIdQuery, Result<GetTrackingByExternalAccountIdResponse>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ILogger<GetTrackingByExternalAccountIdQuery> _logger = logger;

    public async Task<Result<GetTrackingByExternalAccountIdResponse>> Handle(GetTrackingByExternalAccountIdQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            // The spec filters tracking rows by external account id and projects straight into the
            // response type.
            GetTrackingByExternalAccountIdResponse? tracking = await _unitOfWork.Repository<SystemTracking>().WithSpecAsync<GetTrackingByExternalAccountIdResponse>(new SystemTrackingByExternalAccountIdSpec(request.ExternalAccountId));
            // A missing record is treated as not yet set up rather than as an error, so this query
            // can write data.
            if (tracking == null)
            {
                //tracking is null -> tracking not setup, find the user and setupt up table

                //find the user
                PublicAccount? externalUser = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync(new ExternalUserByIdSpec(request.ExternalAccountId));
                // No matching account means there is nothing to attach tracking to, so the handler
                // fails before calling the helper.
                if (externalUser == null)
                {
                    return Result<GetTrackingByExternalAccountIdResponse>.Fail("Unable to find the external user data.");
                }

                //user found, add to tracking table
                SystemTrackingHelper trackingHelper = new(_unitOfWork);
                // The helper is given this handler's unit of work and the cancellation token. The
                // re-query below succeeds only if this call leaves a tracking row for the account.
                await trackingHelper.SetTrackingId(externalUser, cancellationToken);

                //get the tracking and now send it back
                tracking = await _unitOfWork.Repository<SystemTracking>().WithSpecAsync<GetTrackingByExternalAccountIdResponse>(new SystemTrackingByExternalAccountIdSpec(request.ExternalAccountId));

                // A second miss after setup is reported as a failure, not retried, so at most two
                // tracking lookups happen per call.
                if (tracking == null) { return Result<GetTrackingByExternalAccountIdResponse>.Fail("Tracking not found"); }
            }

            return Result<GetTrackingByExternalAccountIdResponse>.Success(tracking);
        }
        catch (Exception ex)
        {
            // Exceptions from any step are logged and returned as a generic failure, including
            // those thrown during setup inside the helper.
            _logger.LogError(ex, "GetTrackingByExternalAccountIdQuery");
            return Result<GetTrackingByExternalAccountIdResponse>.Fail("An error has occured fetching tracking");
        }
    }
}
