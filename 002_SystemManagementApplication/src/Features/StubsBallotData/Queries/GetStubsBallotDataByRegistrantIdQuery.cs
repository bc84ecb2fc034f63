/*
 * Reads every stub ballot data record of one registrant across elections. The query's Id goes to
 * StubsBallotDataByRegistrantIdSpec, and ListWithSpecAsync returns the matches already projected
 * to StubsBallotDataResponse. A null list or a thrown exception both become a failed Result.
 */
using MediatR;
using SystemManagement.Infrastructure.Repositories;
using Microsoft.Extensions.Logging;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Specifications.StubsBallotData;

namespace SystemManagement.Application.Features.StubsBallotData.Queries
{
    /// <summary>
    /// query for the stubs ballot data records of a registrant
    /// </summary>
    public record GetStubsBallotDataByRegistrantIdQuery(int Id) : IRequest<Result<List<StubsBallotDataResponse>>>;

    internal class GetStubsBallotDataByRegistrantIdQueryHandler : IRequestHandler<GetStubsBallotDataByRegistrantIdQuery, Result<List<StubsBallotDataResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetStubsBallotDataByRegistrantIdQuery> _logger;


        /// <summary>
        /// handler for getting the stubs ballot data records by registrant id
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="logger"></param>
        public GetStubsBallotDataByRegistrantIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetStubsBallotDataByRegistrantIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        /// <summary>
        /// The handler works like the by-election lookup and differs only in the spec that filters
        /// the rows.
        /// </summary>
        public async Task<Result<List<StubsBallotDataResponse>>> Handle(GetStubsBallotDataByRegistrantIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var stubsBallotDataResponse = await _unitOfWork.Repository<StubNorbeNorBallotData>().ListWithSpecAsync<StubsBallotDataResponse>(
                    new StubsBallotDataByRegistrantIdSpec(id: request.Id));

                // A registrant with no records gives an empty list, which passes this check and is
                // returned as success; only null fails.
                if (stubsBallotDataResponse is null)
                {
                    return await Result<List<StubsBallotDataResponse>>.FailAsync("An error occurred getting the stubs ballot data records.");
                }
                return await Result<List<StubsBallotDataResponse>>.SuccessAsync(stubsBallotDataResponse);
            }
            catch (Exception ex)
            {
                // Only this exception path is logged; the null case returns silently.
                _logger.LogError(ex, $"Failed GetStubsBallotDataByRegistrantIdQuery");
                return await Result<List<StubsBallotDataResponse>>.FailAsync("An error occured getting the stubs ballot data records.");
            }
        }
    }
}
