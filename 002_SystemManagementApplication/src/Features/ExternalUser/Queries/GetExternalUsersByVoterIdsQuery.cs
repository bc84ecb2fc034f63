/*
 * Fetches, in one query, the external accounts linked to an array of voter ids, projected to
 * GetExternalUsersByVoterIdsResponse. The query object only carries the array. The handler passes
 * it to ExternalUsersByVoterIdsSpec and returns the list on success. A null result from the
 * repository gives a failure, and an exception is logged before a generic failure is returned.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Queries
{
    public class GetExternalUsersByVoterIdsQuery : IRequest<Result<List<GetExternalUsersByVoterIdsResponse>>>
    {
        public GetExternalUsersByVoterIdsQuery(int[] ids)
        {
            Ids = ids;
        }

        /// <summary>
        /// The array goes to the spec unchanged, so how null, empty or repeated ids behave is
        /// decided there.
        /// </summary>
        public int[] Ids { get; set; }
    }

    internal class GetExternalUsersByVoterIdsQueryHandler : IRequestHandler<GetExternalUsersByVoterIdsQuery, Result<List<GetExternalUsersByVoterIdsResponse>>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<GetExternalUsersByVoterIdsQuery> _logger;

        public GetExternalUsersByVoterIdsQueryHandler(IUnitOfWork unitOfWork, ILogger<GetExternalUsersByVoterIdsQuery> logger)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
        }

        public async Task<Result<List<GetExternalUsersByVoterIdsResponse>>> Handle(GetExternalUsersByVoterIdsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                var result = await _unitOfWork.Repository<PublicAccount>().ListWithSpecAsync<GetExternalUsersByVoterIdsResponse>(new ExternalUsersByVoterIdsSpec(request.Ids));

                // Only null is treated as invalid. An empty list is returned as a success.
                if (result == null)
                    return Result<List<GetExternalUsersByVoterIdsResponse>>.Fail("Invalid external Id");

                return Result<List<GetExternalUsersByVoterIdsResponse>>.Success(result);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetExternalUserById");

                return Result<List<GetExternalUsersByVoterIdsResponse>>.Fail("An error has occured fetching external user");
            }
        }
    }
}
