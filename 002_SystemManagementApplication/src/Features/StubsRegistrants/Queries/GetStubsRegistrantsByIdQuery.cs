/*
 * Fetches one registrant by Id and returns it shaped as StubsRegistrantResponse. The request is a
 * positional record carrying only Id. It uses StubsRegistrantsByIdSpec, the same spec the
 * add/update command uses to load a row, so an Id that can be updated can also be read here. A
 * missing row and an exception both give a failed Result, and only the exception is logged.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Application.Specifications.StubsRegistrants;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsRegistrants.Queries;

public record GetStubsRegistrantsByIdQuery(int Id) : IRequest<Result<StubsRegistrantResponse>>;

internal class GetStubsRegistrantsByIdQueryHandler : IRequestHandler<GetStubsRegistrantsByIdQuery, Result<StubsRegistrantResponse>>
{
    #region Constructor

    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetStubsRegistrantsByIdQuery> _logger;

    public GetStubsRegistrantsByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetStubsRegistrantsByIdQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    #endregion

    #region Method

    public async Task<Result<StubsRegistrantResponse>> Handle(GetStubsRegistrantsByIdQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The generic overload returns the response type directly, which is why no mapper is
            // injected.
            StubsRegistrantResponse? stubsRegistrant = await _unitOfWork.Repository<StubNorbeNorRegistrant>().WithSpecAsync<StubsRegistrantResponse>(new StubsRegistrantsByIdSpec(request.Id));

            // No row matched the Id. The failure is returned without a log entry.
            if (stubsRegistrant == null)
            {
                return await Result<StubsRegistrantResponse>.FailAsync("An error occurred getting the stubs registrant record.");
            }

            return await Result<StubsRegistrantResponse>.SuccessAsync(stubsRegistrant);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed GetStubsRegistrantsByIdQuery");
            return await Result<StubsRegistrantResponse>.FailAsync("An error occured getting the stubs registrant record.");
        }
    }

    #endregion
}
