// Stand-in for the GoogleAuthenticator package, which is not served here: the result of
// TwoFactorAuthenticator.GenerateSetupCode.
namespace Google.Authenticator;

public class SetupCode
{
    public SetupCode(string manualEntryKey, string qrCodeSetupImageUrl)
    {
        ManualEntryKey = manualEntryKey;
        QrCodeSetupImageUrl = qrCodeSetupImageUrl;
    }

    /// <summary>The secret in Base32 without padding, for typing into an authenticator app.</summary>
    public string ManualEntryKey { get; }

    /// <summary>A data:image/png;base64 URL of the QR code of the otpauth:// URI, or empty.</summary>
    public string QrCodeSetupImageUrl { get; }
}
