/*
 * Looks up one internal account by login through InternalUserByLoginSpec, which yields
 * GetInternalUserByLoginResponse directly. A missing account gives a failed result with the
 * message "Invalid internal login". Any exception is logged and turned into a failed result rather
 * than rethrown.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Specifications.Internal;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Queries;

public class GetInternalUserByLoginQuery : IRequest<Result<GetInternalUserByLoginResponse>>
{
    public GetInternalUserByLoginQuery(string login)
    {
        Login = login;
    }
    public string Login { get; set; }
}

internal class GetInternalUserByLoginQueryHandler : IRequestHandler<GetInternalUserByLoginQuery, Result<GetInternalUserByLoginResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetInternalUserByLoginQuery> _logger;

    public GetInternalUserByLoginQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetInternalUserByLoginQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<GetInternalUserByLoginResponse>> Handle(GetInternalUserByLoginQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // The generic WithSpecAsync overload returns the response type directly, so this
            // handler does no mapping from the entity.
            var internalUserResponse = await _unitOfWork.Repository<InternalAccount>()
                .WithSpecAsync<GetInternalUserByLoginResponse>(new InternalUserByLoginSpec(request.Login));

            // An unknown login is reported as a failure, not as a success with empty data.
            if (internalUserResponse == null)
                return Result<GetInternalUserByLoginResponse>.Fail($"Invalid internal login");

            return Result<GetInternalUserByLoginResponse>.Success(internalUserResponse);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetInternalUserByLogin");
            return Result<GetInternalUserByLoginResponse>.Fail($"An error has occured fetching external user");
        }
    }
}
