/*
 * Answers a MediatR query for one registrant's stubs ballot data in one election. The handler asks
 * the unit of work for the StubNorbeNorBallotData repository and runs a spec that filters by both
 * ids and yields a StubsBallotDataResponse. The outcome is wrapped in a Result, so a missing
 * record and a thrown exception both reach the caller as failed Results rather than as null or an
 * exception.
 */
using MediatR;
using SystemManagement.Infrastructure.Repositories;
using Microsoft.Extensions.Logging;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.Application.Specifications.StubsBallotData;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Features.StubsBallotData.Queries
{
    /// <summary>
    /// query for the stubs ballot data record of a registrant in an election
    /// </summary>
    public record GetStubsBallotDataByRegistrantIdElectionIdQuery(int RegistrantId, int ElectionId) : IRequest<Result<StubsBallotDataResponse>>;

    /// <summary>
    /// MediatR resolves this handler for the query type above; its constructor takes a unit of work
    /// and a logger.
    /// </summary>
    internal class GetStubsBallotDataByRegistrantIdElectionIdQueryHandler : IRequestHandler<GetStubsBallotDataByRegistrantIdElectionIdQuery, Result<StubsBallotDataResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetStubsBallotDataByRegistrantIdElectionIdQuery> _logger;


        /// <summary>
        /// handler for getting the stubs ballot data by registrant id and election id
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="logger"></param>
        public GetStubsBallotDataByRegistrantIdElectionIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetStubsBallotDataByRegistrantIdElectionIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<StubsBallotDataResponse>> Handle(GetStubsBallotDataByRegistrantIdElectionIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The spec receives both ids by name, so the record must match the registrant and
                // the election together.
                var stubsBallotDataResponse = await _unitOfWork.Repository<StubNorbeNorBallotData>().WithSpecAsync<StubsBallotDataResponse>(
                    new StubsBallotDataByRegistrantIdElectionIdSpec(registrantId: request.RegistrantId, electionId:request.ElectionId));

                // A null response means no matching record, and it becomes a failure message
                // instead of a successful Result holding null.
                if (stubsBallotDataResponse is null)
                {
                    return await Result<StubsBallotDataResponse>.FailAsync("An error occurred getting the stubs ballot data record.");
                }

                return await Result<StubsBallotDataResponse>.SuccessAsync(stubsBallotDataResponse);
            }
            catch (Exception ex)
            {
                // Only this log entry records an exception, since the returned message is almost
                // the same as the one for a missing record.
                _logger.LogError(ex, $"Failed GetStubsBallotDataByRegistrantIdElectionIdQuery");
                return await Result<StubsBallotDataResponse>.FailAsync("An error occured getting the stubs ballot data record.");
            }
        }
    }
}
