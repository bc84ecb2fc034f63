/*
 * Looks up a public account by its integer id and returns it as a response DTO wrapped in a
 * Result. The handler runs an id specification against the unit of work's PublicAccount repository
 * and gets the response type back directly, with no mapping step. A miss becomes a failure with an
 * "invalid id" message. Any exception from the lookup is logged and turned into a generic failure
 * result instead of being rethrown.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Application.Specifications.ExternalUser;

namespace SystemManagement.Application.Features.ExternalUser.Queries
{
    public class GetExternalUserByIdQuery : IRequest<Result<GetExternalUserByIdResponse>>
    {
        public GetExternalUserByIdQuery(int id)
        {
            Id = id;
        }

        public int Id { get; set; }
    }

    internal class GetExternalUserByIdQueryHandler 
        (IUnitOfWork unitOfWork, ILogger<GetExternalUserByIdQuery> logger) : IRequestHandler<GetExternalUserByIdQuery, Result<GetExternalUserByIdResponse>>
    {
        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly ILogger<GetExternalUserByIdQuery> _logger = logger;

        public async Task<Result<GetExternalUserByIdResponse>> Handle(GetExternalUserByIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // The generic argument sets the shape returned by the specification query, so the
                // value here is already the response object handed to Success.
                var resp = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync<GetExternalUserByIdResponse>
                    (new ExternalUserByIdSpec(request.Id));
                // A null means no account matched the id. Callers get a failed Result instead of
                // an empty success.
                if (resp == null)
                {
                    return Result<GetExternalUserByIdResponse>.Fail("Invalid external Id");
                }

                return Result<GetExternalUserByIdResponse>.Success(resp);
            }
            catch(Exception ex)
            {
                _logger.LogError(ex, "GetExternalUserById");
                return Result<GetExternalUserByIdResponse>.Fail("An error has occured fetching external user");
            }
        }
    }
}
