/*
 * Creates or reports the Google Authenticator enrolment for an internal account found by email. On
 * the first call, or when the stored MFA data is not marked as set, the handler makes a new
 * secret, stores it on the account through MfaDataHelper and commits. It then returns the manual
 * entry key and QR image URL built from that secret. On later calls it returns IsNewSetup false
 * with empty codes, so the enrolment details are handed out only once.
 */
using Google.Authenticator;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Queries;


public class GetGoogleAuthenticatorSetupQuery : IRequest<Result<GoogleAuthenticatorSetupResponse>>
{
    public GetGoogleAuthenticatorSetupQuery(string email, string appName)
    {
        Email = email;
        AppName = appName;
    }

    public string Email { get; set; }

    public string AppName { get; set; }
}

internal class GetGoogleAuthenticatorSetupQueryHandler : IRequestHandler<GetGoogleAuthenticatorSetupQuery, Result<GoogleAuthenticatorSetupResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetGoogleAuthenticatorSetupQuery> _logger;

    public GetGoogleAuthenticatorSetupQueryHandler(IUnitOfWork unitOfWork,
        ILogger<GetGoogleAuthenticatorSetupQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<GoogleAuthenticatorSetupResponse>> Handle(GetGoogleAuthenticatorSetupQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var internalAccountSpec = new InternalUserByEmailSpec(request.Email);
            var internalAccount = await _unitOfWork.Repository<InternalAccount>()
                .WithSpecAsync(internalAccountSpec);

            if (internalAccount == null)
                return await Result<GoogleAuthenticatorSetupResponse>.FailAsync("Unable to find the account.");

            //Strip the dashes from the Guid for the secret
            var uniqueKey = Guid.NewGuid().ToString().Replace("-", string.Empty);
            var isNewSetup = false;
            // The helper is built from the stored MfaSecret. After its Type, HasBeenSet and Data
            // are set, its ToString gives the value saved back to the account.
            var helper = new MfaDataHelper(internalAccount.MfaSecret);

            if (string.IsNullOrEmpty(internalAccount.MfaSecret) || !helper.HasBeenSet)
            {
                helper.Type = InternalUserMfaEnums.MfaTypes.GoogleAuthenticator;
                helper.HasBeenSet = true;
                helper.Data = uniqueKey;
                internalAccount.MfaSecret = helper.ToString();
                // The secret is committed before the setup code is built. From then on, a request
                // for this account finds HasBeenSet and takes the branch that returns no codes.
                await _unitOfWork.Commit(cancellationToken);
                isNewSetup = true;
            }
            else
            {
                uniqueKey = helper.Data;
                isNewSetup = false;
            }

            if (isNewSetup)
            {
                var tfa = new TwoFactorAuthenticator();
                // The library receives the UTF-8 bytes of the 32-character hex key rather than a
                // Base32 decoding of it, so the manual entry key is derived from those 32 bytes.
                var setupInfo = tfa.GenerateSetupCode(request.AppName, request.Email.Trim(),
                            ConvertSecretToBytes(uniqueKey, false), 300, true);

                return await Result<GoogleAuthenticatorSetupResponse>.SuccessAsync(
                    new GoogleAuthenticatorSetupResponse
                    {
                        IsNewSetup = true,
                        ManualEntryCode = setupInfo.ManualEntryKey,
                        BarcodeImageUrl = setupInfo.QrCodeSetupImageUrl
                    });
            }

            return await Result<GoogleAuthenticatorSetupResponse>.SuccessAsync(
                new GoogleAuthenticatorSetupResponse
                {
                    IsNewSetup = false,
                    ManualEntryCode = string.Empty,
                    BarcodeImageUrl = string.Empty
                });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "GetGoogleAuthenticatorSetupQuery");
            return Result<GoogleAuthenticatorSetupResponse>.Fail($"An error has occured fetching the google authenticator setup.");
        }
    }

    /// <summary>
    /// With secretIsBase32 false, the string's UTF-8 bytes are used as they are; with true, the
    /// string is decoded from Base32 first.
    /// </summary>
    private static byte[] ConvertSecretToBytes(string secret, bool secretIsBase32) =>
            secretIsBase32 ? Base32Encoding.ToBytes(secret) : Encoding.UTF8.GetBytes(secret);
}
