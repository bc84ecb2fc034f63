/*
 * Provides first-time Microsoft Authenticator enrolment for an internal account found by email.
 * Enrolment happens when the account has no MFA settings, or settings not yet marked as set. A
 * 20-byte random key is then generated, stored Base32-encoded in MfaSecret through MfaDataHelper
 * and committed. A QR code for a TOTP URI is returned as a PNG data URL. When settings already
 * exist nothing changes and no QR code is returned, so the secret is shown only on first setup.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using OtpNet;
using QRCoder;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Queries;

internal class GetMicrosoftAuthenticatorSetupQueryHandler : IRequestHandler<GetMicrosoftAuthenticatorSetupQuery, Result<MicrosoftAuthenticatorSetupResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<GetMicrosoftAuthenticatorSetupQuery> _logger;
    public GetMicrosoftAuthenticatorSetupQueryHandler(IUnitOfWork unitOfWork, ILogger<GetMicrosoftAuthenticatorSetupQuery> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<Result<MicrosoftAuthenticatorSetupResponse>> Handle(GetMicrosoftAuthenticatorSetupQuery request, CancellationToken cancellationToken)
    {
        try
        {
            var account = await _unitOfWork.Repository<Domain.Entities.InternalAccount>()
                .WithSpecAsync(new InternalUserByEmailSpec(request.Email));

            if (account == null)
            {
                return await Result<MicrosoftAuthenticatorSetupResponse>.FailAsync("Unable to find the account.");
            }
            // A key is generated on every call but kept only on the first-setup branch; 20 bytes
            // are 160 bits, which encode to 32 Base32 characters.
            var key = KeyGeneration.GenerateRandomKey(20);
            var uniqueKey = Base32Encoding.ToString(key);

            bool urlIsSetup = false;
            
            var mfaHelper = new Utilities.MfaDataHelper(account.MfaSecret);
            // Existing settings of any MFA type count as configured, so an account already set for
            // Google Authenticator also gets IsNewSetup false and keeps its secret.
            if (string.IsNullOrEmpty(account.MfaSecret) || !mfaHelper.HasBeenSet)
            {
                mfaHelper.Type = InternalUserMfaEnums.MfaTypes.MicrosoftAuthenticator;
                mfaHelper.HasBeenSet = true;
                mfaHelper.Data = uniqueKey;
                account.MfaSecret = mfaHelper.ToString();
                // The secret is committed before the QR code is built, so if the image step
                // throws, the new secret stays stored and later calls take the no-QR branch.
                await _unitOfWork.Commit(cancellationToken);
                urlIsSetup = true;
            }
            else
            {
                // The stored secret is read back on this branch but not placed in the response.
                uniqueKey = mfaHelper.Data;
                urlIsSetup = false;
            }

            if (urlIsSetup)
            {
                // OtpUri builds the TOTP enrolment URI from the Base32 key, with the email as
                // account label and AppName as issuer.
                var otpUri = new OtpUri(OtpType.Totp, uniqueKey, request.Email, request.AppName);
                var qrCodeGenerator = new QRCoder.QRCodeGenerator();
                // ECC level Q lets a scanner recover the code with about a quarter of it damaged,
                // and GetGraphic(20) draws each module 20 pixels square.
                var qrCodeData = qrCodeGenerator.CreateQrCode(otpUri.ToString(), QRCoder.QRCodeGenerator.ECCLevel.Q);
                var qrCode = new PngByteQRCode(qrCodeData);
                string barcodeImageUrl = $"data:image/png;base64,{Convert.ToBase64String(qrCode.GetGraphic(20))}";
                
                return await Result<MicrosoftAuthenticatorSetupResponse>.SuccessAsync(new()
                {
                    IsNewSetup = true,
                    BarcodeImageUrl = barcodeImageUrl
                });
            }
            else
            {
                return await Result<MicrosoftAuthenticatorSetupResponse>.SuccessAsync(new()
                {
                    IsNewSetup = false,
                    BarcodeImageUrl = string.Empty
                });
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(GetMicrosoftAuthenticatorSetupQuery));
            return Result<MicrosoftAuthenticatorSetupResponse>.Fail("An error has occured fetching the microsoft authenticator setup.");
        }
    }
}
