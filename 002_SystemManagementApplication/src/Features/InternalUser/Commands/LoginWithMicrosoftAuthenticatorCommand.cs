/*
 * Signs an internal account in with user name, password and a time-based code from an
 * authenticator app, and returns a token on success. The handler loads the account by user name
 * and requires it to be enabled, with stored MFA data that names the authenticator type and is
 * marked as set. It then checks the code against the stored secret, then the password, then the
 * password's expiry. Each failed check returns a failed result with its own message. Any exception
 * is logged and turned into a generic failure, so callers get a result rather than an exception.
 */
using Microsoft.Extensions.Logging;
using OtpNet;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Services;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;

namespace SystemManagement.Application.Features.InternalUser.Commands;

public class LoginWithMicrosoftAuthenticatorCommand : IRequest<IResult<TokenResponse>>
{
    public string MicrosoftCode { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

internal class LoginWithMicrosoftAuthenticatorCommandHandler : IRequestHandler<LoginWithMicrosoftAuthenticatorCommand, IResult<TokenResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IInternalTokenService _tokenService;
    private readonly ILogger<LoginWithMicrosoftAuthenticatorCommand> _logger;

    public LoginWithMicrosoftAuthenticatorCommandHandler(IUnitOfWork unitOfWork, IInternalTokenService tokenService, ILogger<LoginWithMicrosoftAuthenticatorCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
        _logger = logger;
    }

    public async Task<IResult<TokenResponse>> Handle(LoginWithMicrosoftAuthenticatorCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var user = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByEmailSpec(command.UserName));
            // A null IsAccountDisabled counts as disabled, so only an account explicitly marked
            // false can sign in.
            if (user is null || (user.IsAccountDisabled ?? true)) return await Result<TokenResponse>.FailAsync("Unable to find the account.");
            var mfaHelper = new MfaDataHelper(user.MfaSecret);
            if (mfaHelper.Type != InternalUserMfaEnums.MfaTypes.MicrosoftAuthenticator) return await Result<TokenResponse>.FailAsync("Invalid mfa type.");
            if (!mfaHelper.HasBeenSet) return await Result<TokenResponse>.FailAsync("The mfa for this account has not been configured.");
            // The stored MFA data holds the shared secret as Base32 text, and decoding it gives
            // the key bytes the TOTP generator needs; malformed Base32 throws and ends in the
            // catch below.
            var microsoftAuthenticator = new Totp(Base32Encoding.ToBytes(mfaHelper.Data));
            var isValidPin = microsoftAuthenticator.VerifyTotp(command.MicrosoftCode, out _);
            if (!isValidPin) return await Result<TokenResponse>.FailAsync("The Microsoft Authenticator PIN is wrong or has expired.");
            var isCredentialsGood = PasswordHasher.ValidatePassword(command.Password.Trim(), user.PasswordHash);
            if (!isCredentialsGood) return await Result<TokenResponse>.FailAsync("Invalid Credentials.");
            // A null expiration date means the password never expires; both sides of the
            // comparison are in UTC.
            if (user.PasswordExpirationDate is not null && user.PasswordExpirationDate < DateTime.UtcNow) return await Result<TokenResponse>.FailAsync("Password is expired. Go through the password reset process");
            return await _tokenService.GenerateTokenAsync(user);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to validate the yubikey otp.");
            return await Result<TokenResponse>.FailAsync("An error has occured validating the microsoft code.");
        }
    }
}
