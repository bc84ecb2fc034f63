/*
 * Reads every stub ballot data record of one election. The record's Id is passed as the id of
 * StubsBallotDataByElectionIdSpec. The repository applies that spec and projects the matching
 * entities straight into StubsBallotDataResponse objects, so this handler never touches the
 * entities themselves. A null list and a thrown exception both become a failed Result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.Application.Specifications.StubsBallotData;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.StubsBallotData.Queries
{
    /// <summary>
    /// query for the stubs ballot data records of an election
    /// </summary>
    public record GetStubsBallotDataByElectionIdQuery(int Id) : IRequest<Result<List<StubsBallotDataResponse>>>;

    internal class GetStubsBallotDataByElectionIdQueryHandler : IRequestHandler<GetStubsBallotDataByElectionIdQuery, Result<List<StubsBallotDataResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetStubsBallotDataByElectionIdQuery> _logger;


        /// <summary>
        /// handler for getting the stubs ballot data records by election id
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="logger"></param>
        public GetStubsBallotDataByElectionIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetStubsBallotDataByElectionIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        /// <summary>
        /// The cancellation token is not passed to the repository call.
        /// </summary>
        public async Task<Result<List<StubsBallotDataResponse>>> Handle(GetStubsBallotDataByElectionIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var stubsBallotDataResponse = await _unitOfWork.Repository<StubNorbeNorBallotData>().ListWithSpecAsync<StubsBallotDataResponse>(
                    new StubsBallotDataByElectionIdSpec(id: request.Id));

                // Only a null list counts as failure; an election with no records gives an empty
                // list, which passes this check and returns as success.
                if (stubsBallotDataResponse is null)
                {
                    return await Result<List<StubsBallotDataResponse>>.FailAsync("An error occurred getting the stubs ballot data records.");
                }
                return await Result<List<StubsBallotDataResponse>>.SuccessAsync(stubsBallotDataResponse);
            }
            catch (Exception ex)
            {
                // Only the exception path is logged; the null path returns without a log entry.
                _logger.LogError(ex, $"Failed GetStubsBallotDataByElectionIdQuery");
                return await Result<List<StubsBallotDataResponse>>.FailAsync("An error occured getting the stubs ballot data records.");
            }
        }
    }
}
