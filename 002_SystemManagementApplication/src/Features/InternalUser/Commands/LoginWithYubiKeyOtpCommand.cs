/*
 * Signs an internal account in with user name, password and a YubiKey one-time password, and ties
 * the key to the account. The account must be enabled and its MFA data must name the YubiKey type;
 * if a key is already bound, the OTP must begin with that key's id. The OTP is then checked with
 * the Yubico validation service, using the client id and API key the caller supplies, and after
 * that the password and its expiry are checked. Only once all of these pass is the MFA data
 * rewritten, committed and a token issued. Exceptions become a logged generic failure.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Services;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using YubicoDotNetClient;

namespace SystemManagement.Application.Features.InternalUser.Commands;

public class LoginWithYubiKeyOtpCommand : IRequest<IResult<TokenResponse>>
{
    public string ClientId { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public string Otp { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}

internal class LoginWithYubiKeyOtpCommandHandler : IRequestHandler<LoginWithYubiKeyOtpCommand, IResult<TokenResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IInternalTokenService _tokenService;
    private readonly ILogger<LoginWithYubiKeyOtpCommand> _logger;

    public LoginWithYubiKeyOtpCommandHandler(IUnitOfWork unitOfWork, IInternalTokenService tokenService, ILogger<LoginWithYubiKeyOtpCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _tokenService = tokenService;
        _logger = logger;
    }

    public async Task<IResult<TokenResponse>> Handle(LoginWithYubiKeyOtpCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var user = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByEmailSpec(command.UserName));
            if (user is null || (user.IsAccountDisabled ?? true)) return await Result<TokenResponse>.FailAsync("Unable to find the account.");
            var mfaHelper = new MfaDataHelper(user.MfaSecret);
            if (mfaHelper.Type != InternalUserMfaEnums.MfaTypes.YubiKey) return await Result<TokenResponse>.FailAsync("Invalid mfa type.");
            // When nothing is bound yet, the prefix check is skipped, so whichever key first
            // passes validation is the one enrolled; the prefix comparison ignores case.
            if (mfaHelper.HasBeenSet && !command.Otp.StartsWith(mfaHelper.KeyNumber, StringComparison.OrdinalIgnoreCase)) return await Result<TokenResponse>.FailAsync("Invalid one time password key.");
            var verifier = new YubicoClient(command.ClientId, command.ApiKey);
            var response = await verifier.VerifyAsync(command.Otp);
            // A null response or any status other than Ok, such as a replayed or bad OTP, counts
            // as a failed login and is logged with the status text.
            if (response is null || response.Status is not YubicoResponseStatus.Ok)
            {
                _logger.LogWarning(string.Format("YubiKey OTP failed for user {0}. Status = {1}", command.UserName, response?.Status.ToString()));
                return await Result<TokenResponse>.FailAsync("Invalid one time password.");
            }
            var isCredentialsGood = PasswordHasher.ValidatePassword(command.Password.Trim(), user.PasswordHash);
            if (!isCredentialsGood) return await Result<TokenResponse>.FailAsync("Invalid Credentials.");
            if (user.PasswordExpirationDate is not null && user.PasswordExpirationDate < DateTime.UtcNow) return await Result<TokenResponse>.FailAsync("Password is expired. Go through the password reset process");
            // The key's id is bound only once the OTP and the credentials have passed.
            mfaHelper.Type = InternalUserMfaEnums.MfaTypes.YubiKey;
            mfaHelper.HasBeenSet = true;
            // The first 12 characters of a YubiKey OTP are the device's public id, which stays the
            // same across all its codes; an OTP shorter than 12 characters throws here and ends in
            // the catch.
            mfaHelper.Data = command.Otp.Substring(0, 12);
            user.MfaSecret = mfaHelper.ToString();
            // The commit runs before the token is made, so the binding is already saved even if
            // token generation then fails.
            await _unitOfWork.Commit(cancellationToken);
            return await _tokenService.GenerateTokenAsync(user);
        }
        catch (Exception e)
        {
            _logger.LogError(e,"Failed to validate the yubikey otp.");
            return await Result<TokenResponse>.FailAsync("An error has occured validating the yubikey otp.");
        }
    }
}
