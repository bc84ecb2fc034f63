/*
 * Fetches one internal account by id, or returns only the login URL without any database call when
 * the caller is not authorized. A missing account yields a result marked unsuccessful that still
 * carries the login URL. Any exception is logged and reported as a generic failure.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Queries;

public class GetInternalUserQuery : IRequest<Result<GetInternalUserResponse>>
{
    public GetInternalUserQuery(int id, bool isAuthorized, string loginUrl)
    {
        Id = id;
        IsAuthorized = isAuthorized;
        LoginUrl = loginUrl;
    }
    public int Id { get; set; }
    public bool IsAuthorized { get; set; }
    public string LoginUrl { get; set; }
}

internal class GetInternalUserQueryHandler : IRequestHandler<GetInternalUserQuery, Result<GetInternalUserResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetInternalUserQuery> _logger;

    public GetInternalUserQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetInternalUserQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<GetInternalUserResponse>> Handle(GetInternalUserQuery request, CancellationToken cancellationToken)
    {
        try
        {
            //If not authorized, do not allow any DB calls and set the Login URL so they can log in.
            GetInternalUserResponse response = null;

            if (!request.IsAuthorized)
            {
                // The unauthorized path also reports success; LoginUrl is the only field set on
                // the response.
                response = new GetInternalUserResponse { LoginUrl = request.LoginUrl };
            }
            else
            {
                // InternalUserByIdSpec projects the match directly into the response type; null
                // means no account matched this id.
                response = await _unitOfWork.Repository<InternalAccount>()
                    .WithSpecAsync<GetInternalUserResponse>(new InternalUserByIdSpec(request.Id, false));

                if (response == null)
                {
                    // Built through Success and then flipped to Succeeded = false, so the login
                    // URL still reaches the caller alongside the not-found message.
                    var failResponse = new GetInternalUserResponse { LoginUrl = request.LoginUrl };
                    var failResult = Result<GetInternalUserResponse>.Success(failResponse);
                    failResult.Messages.Add("Internal user not found");
                    failResult.Succeeded = false;

                    return failResult;
                }
            }

            return Result<GetInternalUserResponse>.Success(response);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetAllUsersQuery");
            return Result<GetInternalUserResponse>.Fail($"An error has occured fetching user");
        }
    }
}
