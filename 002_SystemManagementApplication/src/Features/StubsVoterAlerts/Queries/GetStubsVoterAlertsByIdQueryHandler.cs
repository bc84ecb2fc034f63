/*
 * Handles GetStubsVoterAlertsByIdQuery by returning the StubNorbeNorVoterAlert that matches
 * request.Id, shaped as StubsVoterAlertResponse. It uses StubsVoterAlertsByIdSpec, the same spec
 * the add/update command uses to load a row for update. A missing row and a thrown exception both
 * become failed Results, and only the exception is logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.Application.Specifications.StubsVoterAlerts;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsVoterAlerts.Queries;

internal class GetStubsVoterAlertsByIdQueryHandler : IRequestHandler<GetStubsVoterAlertsByIdQuery, Result<StubsVoterAlertResponse>>
{
    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetStubsVoterAlertsByIdQuery> _logger;

    public GetStubsVoterAlertsByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetStubsVoterAlertsByIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    #endregion

    #region Method

    public async Task<Result<StubsVoterAlertResponse>> Handle(GetStubsVoterAlertsByIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The generic overload returns the response type directly, so no mapper is needed.
            StubsVoterAlertResponse? stubsVoterAlert = await _unitOfWork.Repository<StubNorbeNorVoterAlert>().WithSpecAsync<StubsVoterAlertResponse>(new StubsVoterAlertsByIdSpec(request.Id));

            // No alert matched the Id. The failure is returned without logging.
            if (stubsVoterAlert == null)
            {
                return await Result<StubsVoterAlertResponse>.FailAsync("An error occurred getting the stubs voter alert record.");
            }

            return await Result<StubsVoterAlertResponse>.SuccessAsync(stubsVoterAlert);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed GetStubsVoterAlertsByIdQuery");
            return await Result<StubsVoterAlertResponse>.FailAsync("An error occured getting the stubs voter alert record.");
        }
    }

    #endregion
}
