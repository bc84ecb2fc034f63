/*
 * Looks up a public account by registrant id rather than by account id, and returns it as a
 * response DTO wrapped in a Result. The structure matches the by-id and by-login handlers: a
 * specification query on the PublicAccount repository, a failure result when nothing matches, and
 * a logged generic failure on any exception. Only the specification type and the response type
 * differ.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Application.Specifications.ExternalUser;

namespace SystemManagement.Application.Features.ExternalUser.Queries
{
    public class GetExternalUserByRegistrantIdQuery : IRequest<Result<GetExternalUserByRegistrantIdResponse>>
    {
        public GetExternalUserByRegistrantIdQuery(int id)
        {
            Id = id;
        }

        public int Id { get; set; }
    }

    internal class GetExternalUserByRegistrantIdQueryHandler 
        (IUnitOfWork unitOfWork, ILogger<GetExternalUserByRegistrantIdQuery> logger) : IRequestHandler<GetExternalUserByRegistrantIdQuery, Result<GetExternalUserByRegistrantIdResponse>>
    {
        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly ILogger<GetExternalUserByRegistrantIdQuery> _logger = logger;

        public async Task<Result<GetExternalUserByRegistrantIdResponse>> Handle(GetExternalUserByRegistrantIdQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // ExternalUserByRegistrantIdSpec defines how the id is matched. The handler
                // returns the first projected response or null.
                var resp = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync<GetExternalUserByRegistrantIdResponse>
                    (new ExternalUserByRegistrantIdSpec(request.Id));
                if (resp == null)
                {
                    // A null from the spec means no account is linked to that registrant id.
                    return Result<GetExternalUserByRegistrantIdResponse>.Fail("Invalid external Id");
                }

                return Result<GetExternalUserByRegistrantIdResponse>.Success(resp);
            }
            catch (Exception ex)
            {
                // The log entry reuses the tag "GetExternalUserById", so this handler's errors are
                // logged under that name.
                _logger.LogError(ex, "GetExternalUserById");
                return Result<GetExternalUserByRegistrantIdResponse>.Fail("An error has occured fetching external user");
            }
        }
    }
}
