/*
 * Looks up a public account by login string and returns it as a response DTO wrapped in a Result.
 * The query carries the login unchanged: it is not trimmed or checked for null or empty before
 * reaching the specification. The handler turns a missing match into a failure with an "invalid
 * login" message. Any exception from the repository is logged under a fixed tag and returned as a
 * generic failure.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Responses.ExternalUser;
using SystemManagement.Application.Specifications.ExternalUser;

namespace SystemManagement.Application.Features.ExternalUser.Queries
{
    public class GetExternalUserByLoginQuery : IRequest<Result<GetExternalUserByLoginResponse>>
    {
        public GetExternalUserByLoginQuery(string login)
        {
            Login = login;
        }

        public string Login { get; set; }
    }

    internal class GetExternalUserByLoginQueryHandler 
        (IUnitOfWork unitOfWork, ILogger<GetExternalUserByLoginQuery> logger) : IRequestHandler<GetExternalUserByLoginQuery, Result<GetExternalUserByLoginResponse>>
    {
        private readonly IUnitOfWork _unitOfWork = unitOfWork;
        private readonly ILogger<GetExternalUserByLoginQuery> _logger = logger;

        public async Task<Result<GetExternalUserByLoginResponse>> Handle(GetExternalUserByLoginQuery request, CancellationToken cancellationToken)
        {
            try
            {
                // How the login is matched, for example whether case matters, is decided by
                // ExternalUserByLoginSpec and not by this handler.
                var resp = await _unitOfWork.Repository<PublicAccount>().WithSpecAsync<GetExternalUserByLoginResponse>
                    (new ExternalUserByLoginSpec(request.Login));
                if (resp == null)
                {
                    // No account matched the login, so the caller gets a failed Result carrying no
                    // data.
                    return Result<GetExternalUserByLoginResponse>.Fail("Invalid external login");
                }

                return Result<GetExternalUserByLoginResponse>.Success(resp);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "GetExternalUserByLogin");
                return Result<GetExternalUserByLoginResponse>.Fail("An error has occured fetching external user");
            }
        }
    }
}
