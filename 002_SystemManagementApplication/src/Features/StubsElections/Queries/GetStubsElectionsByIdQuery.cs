/*
 * Fetches one election by its Id and returns it already shaped as StubsElectionsResponse. The
 * request is a positional record that carries only Id. The generic WithSpecAsync overload produces
 * the response type directly, so no mapper is injected. A missing row and a thrown exception both
 * give a failed Result with almost the same message, but only the exception is logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.Application.Specifications.StubsElections;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsElections.Queries;

public record GetStubsElectionsByIdQuery(int Id) : IRequest<Result<StubsElectionsResponse>>;

internal class GetStubsElectionsByIdQueryHandler : IRequestHandler<GetStubsElectionsByIdQuery, Result<StubsElectionsResponse>>
{
    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetStubsElectionsByIdQuery> _logger;

    public GetStubsElectionsByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetStubsElectionsByIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    #endregion

    #region Method

    public async Task<Result<StubsElectionsResponse>> Handle(GetStubsElectionsByIdQuery request, CancellationToken cancellationToken)
    {
        try
        {

            // The type argument makes the repository return the response shape rather than the
            // entity.
            StubsElectionsResponse? stubsElections = await _unitOfWork.Repository<StubNorbeNorElection>().WithSpecAsync<StubsElectionsResponse>(new StubsElectionsByIdSpec(request.Id));

            // No row matched the Id. This case returns a failure without logging, so it leaves no
            // log entry.
            if (stubsElections == null)
            {
                return await Result<StubsElectionsResponse>.FailAsync("An error occurred getting the stubs election record.");
            }

            return await Result<StubsElectionsResponse>.SuccessAsync(stubsElections);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed GetStubsElectionsByIdQuery");
            return await Result<StubsElectionsResponse>.FailAsync("An error occured getting the stubs election record.");
        }
    }

    #endregion
}
