/*
 * Issues a token for an account named by login when the caller presents an API key, with no
 * password or MFA step. The key is first used to look up an account through the API-key
 * specification, and that account's stored key is compared to the supplied one, ignoring case.
 * Only then is the target account loaded by its login; it must exist and be enabled before it is
 * passed to the token service.
 */
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Services;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;

namespace SystemManagement.Application.Features.InternalUser.Commands;

public record PassThruAuthenticationCommand : IRequest<Result<TokenResponse>>
{
    public string ApiKey { get; set; } = null!;
    public string Login { get; set; } = null!;
}

internal class PassThruAuthenticationCommandHandler : IRequestHandler<PassThruAuthenticationCommand, Result<TokenResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IInternalTokenService _tokenService;

    public PassThruAuthenticationCommandHandler(IUnitOfWork unitOfWork, IInternalTokenService tokenService)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
    }

    public async Task<Result<TokenResponse>> Handle(PassThruAuthenticationCommand command, CancellationToken cancellationToken)
    {
        var clientApp = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByApiKey(command.ApiKey));
        if (clientApp is null)
            return await Result<TokenResponse>.FailAsync("Invalid api key");
        if (!clientApp.ApiKey.Equals(command.ApiKey, StringComparison.OrdinalIgnoreCase))
            return await Result<TokenResponse>.FailAsync("Invalid api key");
        // The account holding the key and the account receiving the token come from separate
        // lookups and may be different records.
        var account = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByEmailSpec(command.Login));
        if (account is null)
            return await Result<TokenResponse>.FailAsync("Unable to get get the account information");
        // A null disabled flag is treated as disabled.
        if (account.IsAccountDisabled ?? true)
            return await Result<TokenResponse>.FailAsync("The account is disabled.");
        return await _tokenService.GenerateTokenAsync(account);
    }
}
