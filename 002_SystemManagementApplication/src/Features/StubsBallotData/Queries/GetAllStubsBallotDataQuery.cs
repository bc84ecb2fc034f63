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
    /// query for all the stubs ballot data records
    /// </summary>
    public class GetAllStubsBallotDataQuery : IRequest<Result<List<StubsBallotDataResponse>>>
    {
        /// <summary>
        /// constructor for the query
        /// </summary>
        public GetAllStubsBallotDataQuery()
        {
        }
    }

    /// <summary>
    /// Returns every ballot data record, projected to StubsBallotDataResponse by the repository.
    /// </summary>
    internal class GetAllStubsBallotDataQueryHandler : IRequestHandler<GetAllStubsBallotDataQuery, Result<List<StubsBallotDataResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetAllStubsBallotDataQuery> _logger;


        /// <summary>
        /// handler for getting all the stubs ballot data records
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="logger"></param>
        public GetAllStubsBallotDataQueryHandler(IUnitOfWork unitOfWork, ILogger<GetAllStubsBallotDataQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        /// <summary>
        /// handle the incoming request by reading all the stubs ballot data records and returning them
        /// </summary>
        /// <param name="request"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Result<List<StubsBallotDataResponse>>> Handle(GetAllStubsBallotDataQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The result is declared nullable but passed straight to SuccessAsync with no null
                // check, unlike the other list queries.
                List<StubsBallotDataResponse>? stubsBallotDataResponse = await _unitOfWork.Repository<StubNorbeNorBallotData>().ListWithSpecAsync<StubsBallotDataResponse>(
                    new StubsBallotDataGetAllSpec());

                return await Result<List<StubsBallotDataResponse>>.SuccessAsync(stubsBallotDataResponse);
            }
            catch (Exception ex)
            {
                // This log text names the by-election query, so log searches for this handler must
                // use that text.
                _logger.LogError(ex, $"Failed GetStubsBallotDataByElectionIdQuery");

                // Failures are caught and returned as a failed result, so the caller never sees
                // the exception.
                return await Result<List<StubsBallotDataResponse>>.FailAsync("An error occured getting the stubs ballot data records.");
            }
        }
    }
}
