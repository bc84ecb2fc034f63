/*
 * Picks a random election id that no StubNorbeNorElection uses yet and returns it in a Result.
 * Each candidate from Random is checked with StubsElectionsByElectionIdSpec, and a new one is
 * drawn until the lookup finds nothing. The id is only returned, not stored, so the caller must
 * use it when saving. Any exception is logged and turned into a failed Result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using SystemManagement.Application.Specifications.StubsElections;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsElections.Queries;

public class GetNewElectionIdQuery : IRequest<Result<int>>
{
}

internal class GetNewElectionIdQueryHandler : IRequestHandler<GetNewElectionIdQuery, Result<int>>
{
    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetNewElectionIdQuery> _logger;

    public GetNewElectionIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetNewElectionIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    #endregion

    #region Method

    public async Task<Result<int>> Handle(GetNewElectionIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var random = new Random();
            // The upper bound of Random.Next is exclusive, so candidates run from 1000 to 99998,
            // which gives 98,999 possible ids.
            int electionId = random.Next(1000, 99999);
            bool inUse = true;

            // Each pass costs one repository query, and there is no attempt limit: the loop runs
            // until a draw matches no row.
            while (inUse)
            {
                // A null result means no election holds this id, so the candidate is free.
                StubNorbeNorElection? stubsElections = await _unitOfWork.Repository<StubNorbeNorElection>().WithSpecAsync(new StubsElectionsByElectionIdSpec(electionId));

                if (stubsElections == null)
                {
                    inUse = false;
                }

                if (inUse)
                {
                    electionId = random.Next(1000, 99999);
                }
            }

            return await Result<int>.SuccessAsync(electionId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed GetNewElectionIdQuery");
            return await Result<int>.FailAsync("An error occured getting the new registrant id.");
        }
    }

    #endregion
}
