/*
 * Returns the tracking record for an internal account, creating it on first request. The query
 * carries the internal account id. The handler looks up SystemTracking by that id, and on a miss
 * it loads the InternalAccount and passes it to SystemTrackingHelper to set up tracking. It then
 * repeats the lookup and returns what it finds. The flow matches the external-account handler but
 * uses internal-account specs. Every path ends in a Result: a missing account, a missing row after
 * setup, or any exception produce a failure, and only a found row is a success.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Tracking;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Specifications.Tracking;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Tracking.Queries;

/// <summary>
/// A mutable class rather than a positional record. The constructor argument only seeds the
/// settable InternalAccountId property.
/// </summary>
public class GetTrackingByInternalAccountIdQuery(int internalAccountId) : IRequest<Result<GetTrackingByInternalAccountIdResponse>>
{
    public int InternalAccountId { get; set; } = internalAccountId;
}

internal class GetTrackingByInternalAccountIdQueryHandler(IUnitOfWork unitOfWork,
    ILogger<GetTrackingByInternalAccountIdQuery> logger) :
    IRequestHandler<GetTrackingByInternalAccountIdQuery, Result<GetTrackingByInternalAccountIdResponse>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ILogger<GetTrackingByInternalAccountIdQuery> _logger = logger;

    public async Task<Result<GetTrackingByInternalAccountIdResponse>> Handle(GetTrackingByInternalAccountIdQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            //see if we already have tracking record
            GetTrackingByInternalAccountIdResponse? tracking = await _unitOfWork.Repository<SystemTracking>().WithSpecAsync<GetTrackingByInternalAccountIdResponse>(new SystemTrackingByInternalAccountIdSpec(request.InternalAccountId));
            // A null here means tracking was never created for this account, so the handler tries
            // to create it instead of failing.
            if (tracking == null)
            {
                //tracking is null -> tracking not setup, find the user and setup up table

                //find the user
                InternalAccount? internalUser = await _unitOfWork.Repository<InternalAccount>().WithSpecAsync(new InternalUserByIdSpec(request.InternalAccountId, false));
                // The account is loaded with InternalUserByIdSpec using the request id and false.
                // Without a matching account, the handler fails and the tracking table is left
                // unchanged.
                if (internalUser == null)
                {
                    return Result<GetTrackingByInternalAccountIdResponse>.Fail("Unable to find the internal user data.");
                }

                //user found, add to tracking table
                SystemTrackingHelper trackingHelper = new(_unitOfWork);
                // Setup shares this handler's unit of work. The lookup that follows depends on
                // this call leaving a tracking row for the account.
                await trackingHelper.SetTrackingId(internalUser, cancellationToken);

                //get the tracking and now send it back
                tracking = await _unitOfWork.Repository<SystemTracking>().WithSpecAsync<GetTrackingByInternalAccountIdResponse>(new SystemTrackingByInternalAccountIdSpec(request.InternalAccountId));

                // If setup still leaves no row, the handler fails instead of looping. It performs
                // at most two tracking lookups per request.
                if (tracking == null) { return Result<GetTrackingByInternalAccountIdResponse>.Fail("Tracking not found"); }
            }

            // Reached with a record either found on the first lookup or created by setup. Both
            // cases return the same projected response.
            return Result<GetTrackingByInternalAccountIdResponse>.Success(tracking);
        }
        catch (Exception ex)
        {
            // Any exception, including one raised during setup, is logged with its details and
            // returned as a generic failed result.
            _logger.LogError(ex, "GetTrackingByInternalAccountIdQuery");
            return Result<GetTrackingByInternalAccountIdResponse>.Fail("An error has occured fetching tracking");
        }
    }
}
