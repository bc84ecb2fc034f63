/*
 * Completes a login for internal accounts whose stored MFA record is of the Google Authenticator
 * type. It finds an enabled account and validates the submitted PIN against the stored MFA data.
 * After that it checks the password and its expiry, and only then asks the token service for a
 * token. It differs from the plain login handler in three ways: the username is not trimmed, no
 * tracking id is set, and exceptions become a failure result instead of being rethrown.
 */
using Ardalis.Specification;
using Google.Authenticator;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Services;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.InternalUser.Commands;


public class LoginWithGoogleAuthenticatorCommand : IRequest<IResult<TokenResponse>>
{
    public string GoogleCode { get; set; } = string.Empty;

    public string UserName { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;
}

internal class LoginWithGoogleAuthenticatorCommandHandler : IRequestHandler<LoginWithGoogleAuthenticatorCommand, IResult<TokenResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IInternalTokenService _tokenService;
    private readonly ILogger<LoginWithGoogleAuthenticatorCommand> _logger;

    public LoginWithGoogleAuthenticatorCommandHandler(IUnitOfWork unitOfWork, IInternalTokenService tokenService, ILogger<LoginWithGoogleAuthenticatorCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
        _logger = logger;
    }

    public async Task<IResult<TokenResponse>> Handle(LoginWithGoogleAuthenticatorCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // The username is used as given, so surrounding spaces can make the lookup miss.
            var user = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByEmailSpec(command.UserName));
            if (user is null || (user.IsAccountDisabled ?? true)) return await Result<TokenResponse>.FailAsync("Unable to find the account.");
            var mfaHelper = new MfaDataHelper(user.MfaSecret);
            // The type check runs before HasBeenSet, so an account with another MFA type gets
            // "Invalid mfa type" even if it is configured.
            if (mfaHelper.Type != InternalUserMfaEnums.MfaTypes.GoogleAuthenticator) return await Result<TokenResponse>.FailAsync("Invalid mfa type.");
            if (!mfaHelper.HasBeenSet) return await Result<TokenResponse>.FailAsync("The mfa for this account has not been configured.");
            var authenticator = new TwoFactorAuthenticator();
            // The PIN is checked before the password, so a wrong PIN fails without revealing
            // whether the password was right.
            var isValidPin = authenticator.ValidateTwoFactorPIN(mfaHelper.Data, command.GoogleCode, false);
            if (!isValidPin) return await Result<TokenResponse>.FailAsync("The Google Authenticator PIN is wrong or has expired.");
            var isCredentialsGood = PasswordHasher.ValidatePassword(command.Password.Trim(), user.PasswordHash);
            if (!isCredentialsGood) return await Result<TokenResponse>.FailAsync("Invalid Credentials.");
            // The explicit null check means an account without an expiry date is never treated as
            // expired.
            if (user.PasswordExpirationDate is not null && user.PasswordExpirationDate < DateTime.UtcNow) return await Result<TokenResponse>.FailAsync("Password is expired. Go through the password reset process");
            return await _tokenService.GenerateTokenAsync(user);
        }
        catch (Exception e)
        {
            // Every exception, from the lookup, PIN validation or token generation, ends in the
            // same generic failure result, so the caller always receives a result.
            _logger.LogError(e, "Failed to validate the yubikey otp.");
            return await Result<TokenResponse>.FailAsync("An error has occured validating the google code.");
        }
    }
}
