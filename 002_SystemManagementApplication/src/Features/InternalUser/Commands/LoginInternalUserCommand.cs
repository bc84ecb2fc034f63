/*
 * Handles an internal-account login request. It looks up the account by the trimmed username
 * through an email specification and rejects accounts that are missing or disabled. It then checks
 * the password and its expiry, and either stops with an MFA-needed failure or records a tracking
 * id and asks the token service for a token. Any exception is logged and rethrown to the caller.
 */
using Ardalis.Specification;
using Google.Authenticator;
using MediatR;
using Microsoft.Extensions.Logging;
using System.Text.Json.Serialization;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Services;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Commands;


public record LoginInternalUserCommand : IRequest<Result<TokenResponse>>
{
    public string Username { get; set; }
    public string Password { get; set; }
    public string? Otp { get; set; }
    /// <summary>
    /// System.Text.Json skips this property, so a deserialized request keeps the empty default, and
    /// only code can set it.
    /// </summary>
    [JsonIgnore]
    public string? ResetInternalPasswordBypass { get; set; } = string.Empty;
}


internal class LoginInternalUserCommandHandler : IRequestHandler<LoginInternalUserCommand, Result<TokenResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IInternalTokenService _tokenService;
    private readonly ILogger<LoginInternalUserCommand> _logger;
    private readonly SystemTrackingHelper _systemTracking;

    public LoginInternalUserCommandHandler(IUnitOfWork unitOfWork, IInternalTokenService tokenService, ILogger<LoginInternalUserCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
        _logger = logger;
        // The tracking helper is built on the same unit of work instance instead of being
        // injected, so its writes share the handler's repository context.
        _systemTracking = new SystemTrackingHelper(unitOfWork);
    }

    public async Task<Result<TokenResponse>> Handle(LoginInternalUserCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var user = await _unitOfWork.Repository<Domain.Entities.InternalAccount>()
                .WithSpecAsync(new InternalUserByEmailSpec(command.Username.Trim()));

            // A null IsAccountDisabled counts as disabled, so only an explicit false lets the
            // login continue.
            if (user == null || (user.IsAccountDisabled ?? true))
            {
                return await Result<TokenResponse>.FailAsync("Credentials Could Not Be Found");
            }

            // The password and expiry checks are skipped only when Otp is non-empty and equals
            // ResetInternalPasswordBypass. For example, Otp "123" with the empty default bypass
            // still runs both checks.
            if (string.IsNullOrEmpty(command.Otp) || (command.Otp != command.ResetInternalPasswordBypass))
            {
                if (!PasswordHasher.ValidatePassword(command.Password.Trim(), user.PasswordHash))
                {
                    return await Result<TokenResponse>.FailAsync("Invalid Credentials.");
                }

                // A null expiry date makes the lifted comparison false, so the password never
                // counts as expired.
                if (user.PasswordExpirationDate < DateTime.UtcNow)
                {
                    return await Result<TokenResponse>.FailAsync("Password is expired. Go through the password reset process");
                }
            }

            

            // An account with MFA enabled never gets a token here, even with a correct password.
            // The failure message is NEED_MFA followed by the helper's string form, with Data
            // cleared before formatting.
            if (user.IsMfaEnabled ?? false)
            {
                return await Result<TokenResponse>.FailAsync($"{InternalUserConstants.NEED_MFA}{new MfaDataHelper(user.MfaSecret) { Data = string.Empty }}");
            }

            // The tracking id is set only on the non-MFA success path, before the token is
            // generated.
            await _systemTracking.SetTrackingId(user, cancellationToken);
            
            return await _tokenService.GenerateTokenAsync(user);

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "An error occurred when logging in.");
            // A bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    
}
