// Stand-in for the GoogleAuthenticator package, which is not served here: TOTP (RFC 6238: SHA1, 30 s, 6 digits)
// setup codes and PIN checks, handing on to Otp.NET for the algorithm and to QRCoder for the QR image.
using System.Text;
using OtpNet;
using QRCoder;

namespace Google.Authenticator;

public class TwoFactorAuthenticator
{
    // Largest QR module size drawn; a larger request (the caller asks for 300) would give a PNG of
    // about 20,000 x 20,000 pixels, which browsers cannot show.
    private const int MaxPixelsPerModule = 20;

    /// <summary>Secret, otpauth:// URI and QR image for an authenticator app.</summary>
    public SetupCode GenerateSetupCode(string issuer, string accountTitleNoSpaces, byte[] accountSecretKey,
        int qrPixelsPerModule, bool generateQrCode)
    {
        ArgumentNullException.ThrowIfNull(accountSecretKey);
        var manualEntryKey = Base32Encoding.ToString(accountSecretKey);
        var uri = new OtpUri(OtpType.Totp, manualEntryKey, accountTitleNoSpaces, issuer).ToString();

        var imageUrl = string.Empty;
        if (generateQrCode)
        {
            using var generator = new QRCodeGenerator();
            using var data = generator.CreateQrCode(uri, QRCodeGenerator.ECCLevel.Q);
            var png = new PngByteQRCode(data).GetGraphic(Math.Clamp(qrPixelsPerModule, 1, MaxPixelsPerModule));
            imageUrl = "data:image/png;base64," + Convert.ToBase64String(png);
        }

        return new SetupCode(manualEntryKey, imageUrl);
    }

    /// <summary>
    /// True when <paramref name="twoFactorCodeFromClient"/> is the current code (one 30 s step either side
    /// is allowed for clock drift). The secret's bytes are its Base32 decoding when
    /// <paramref name="secretIsBase32"/> is true, otherwise its UTF-8 bytes, as in the setup code.
    /// </summary>
    public bool ValidateTwoFactorPIN(string accountSecretKey, string twoFactorCodeFromClient, bool secretIsBase32)
    {
        if (string.IsNullOrEmpty(accountSecretKey) || string.IsNullOrWhiteSpace(twoFactorCodeFromClient))
            return false;

        var key = secretIsBase32
            ? Base32Encoding.ToBytes(accountSecretKey)
            : Encoding.UTF8.GetBytes(accountSecretKey);
        var code = twoFactorCodeFromClient.Replace(" ", string.Empty).Trim();
        if (code.Length != 6 || !code.All(char.IsAsciiDigit))
            return false;

        return new Totp(key).VerifyTotp(code, out _, new VerificationWindow(previous: 1, future: 1));
    }
}
