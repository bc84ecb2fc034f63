/*
 * Reads a single stub ballot data record by its Id. The handler calls WithSpecAsync with
 * StubsBallotDataByIdSpec, which yields one projected StubsBallotDataResponse or null. It wraps
 * the outcome in a Result and catches any exception.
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
    /// query for a stubs ballot data record by id
    /// </summary>
    public record GetStubsBallotDataByIdQuery(int Id) : IRequest<Result<StubsBallotDataResponse>>;

    internal class GetStubsBallotDataByIdQueryHandler : IRequestHandler<GetStubsBallotDataByIdQuery, Result<StubsBallotDataResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetStubsBallotDataByIdQuery> _logger;


        /// <summary>
        /// handler for getting the stubs ballot data by id
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="logger"></param>
        public GetStubsBallotDataByIdQueryHandler(IUnitOfWork unitOfWork, ILogger<GetStubsBallotDataByIdQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<StubsBallotDataResponse>> Handle(GetStubsBallotDataByIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var stubsBallotDataResponse = await _unitOfWork.Repository<StubNorbeNorBallotData>().WithSpecAsync<StubsBallotDataResponse>(
                    new StubsBallotDataByIdSpec(id: request.Id));

                // Null means no record matched, and it returns a failure whose message reads as an
                // error. Apart from spelling it matches the exception message, so a caller can
                // tell a missing record from a fault only by the log entry.
                if (stubsBallotDataResponse is null)
                {
                    return await Result<StubsBallotDataResponse>.FailAsync("An error occurred getting the stubs ballot data record.");
                }
                return await Result<StubsBallotDataResponse>.SuccessAsync(stubsBallotDataResponse);
            }
            catch (Exception ex)
            {
                // Only the exception path writes to the log.
                _logger.LogError(ex, $"Failed GetStubsBallotDataByIdQuery");
                return await Result<StubsBallotDataResponse>.FailAsync("An error occured getting the stubs ballot data record.");
            }
        }
    }
}
