/*
 * Checks that a token and an email refer to the same enabled internal account, returning true or a
 * failure result rather than a token. The handler loads an account by email and reads an account
 * id from the token through the token service. It then loads the account with that id and compares
 * its login with the email, ignoring case and surrounding spaces. Any exception is logged and
 * turned into a failure.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Services;
using SystemManagement.Application.Specifications.InternalUser;

namespace SystemManagement.Application.Features.InternalUser.Commands;

public class LoginWithTokenAndEmailCommand : IRequest<Result<bool>>
{
    public string? Token { get; set; }
    public string? Email { get; set; }
}

internal class LoginWithTokenAndEmailCommandHandler : IRequestHandler<LoginWithTokenAndEmailCommand, Result<bool>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IInternalTokenService _tokenService;
    private readonly ILogger<LoginWithTokenAndEmailCommand> _logger;

    public LoginWithTokenAndEmailCommandHandler(IUnitOfWork unitOfWork, IInternalTokenService tokenService, ILogger<LoginWithTokenAndEmailCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
        _logger = logger;
    }

    public async Task<Result<bool>> Handle(LoginWithTokenAndEmailCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // This lookup only confirms that an account with the email exists. The later checks
            // use the account found through the token.
            var account = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByEmailSpec(command.Email));
            if (account is null) return await Result<bool>.FailAsync("Invalid account");
            var tokenData = await _tokenService.GetUserIdFromToken(command.Token!);
            // A null result from the token service means the token yielded no account id.
            if (tokenData is null) return await Result<bool>.FailAsync("Invalid account id");
            var tokenAccount = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByIdSpec(tokenData.Data, false));
            if (tokenAccount is null) return await Result<bool>.FailAsync("Invalid account id");
            // Example: a login of "ADMIN " and an email of " admin" both normalize to "admin" and
            // pass.
            if (tokenAccount.Login.ToLower().Trim() != command.Email!.ToLower().Trim()) return await Result<bool>.FailAsync("Invalid account");
            // A null IsAccountDisabled counts as disabled, so only an explicit false lets the call
            // succeed.
            if (tokenAccount.IsAccountDisabled ?? true) return await Result<bool>.FailAsync("Account is disabled");
            return await Result<bool>.SuccessAsync(true);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Log In With Token and Email");
            return await Result<bool>.FailAsync("Error logging in with token and email.");
        }
    }
}
