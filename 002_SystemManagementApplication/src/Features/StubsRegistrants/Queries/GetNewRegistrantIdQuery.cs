/*
 * Picks a random seven-digit registrant id that no StubNorbeNorRegistrant holds yet. Each
 * candidate is checked with StubRegistrantByRegistrantIdSpec, and a new one is drawn until the
 * lookup returns null. The id is not reserved or stored here, so the caller must save it with the
 * registrant. Exceptions are logged and returned as a failed Result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using System;
using SystemManagement.Application.Specifications.StubsRegistrants;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsRegistrants.Queries;

public class GetNewRegistrantIdQuery : IRequest<Result<int>>
{
}

internal class GetNewRegistrantIdQueryHandler : IRequestHandler<GetNewRegistrantIdQuery, Result<int>>
{
    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetNewRegistrantIdQuery> _logger;

    public GetNewRegistrantIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetNewRegistrantIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    #endregion

    #region Method

    public async Task<Result<int>> Handle(GetNewRegistrantIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var random = new Random();
            // The exclusive upper bound gives candidates from 1000000 to 9999998, which is
            // 8,999,998 values, all with seven digits.
            int registrantId = random.Next(1000000, 9999999);
            bool inUse = true;

            // The loop has no attempt limit. Each pass is one repository lookup, repeated until a
            // draw is free.
            while (inUse)
            {
                // A null result means no registrant uses this candidate, which ends the loop.
                StubNorbeNorRegistrant? stubsRegistrants = await _unitOfWork.Repository<StubNorbeNorRegistrant>().WithSpecAsync(new StubRegistrantByRegistrantIdSpec(registrantId));

                if (stubsRegistrants == null)
                {
                    inUse = false;
                }

                if (inUse)
                {
                    registrantId = random.Next(1000000, 9999999);
                }
            }

            return await Result<int>.SuccessAsync(registrantId);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed GetNewRegistrantIdQuery");
            return await Result<int>.FailAsync("An error occured getting the new registrant id.");
        }
    }

    #endregion
}
