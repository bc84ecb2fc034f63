// Stand-in for the GoogleAuthenticator package, which is not served here: RFC 4648 Base32, handing on to
// Otp.NET's Base32Encoding.
namespace Google.Authenticator;

public static class Base32Encoding
{
    /// <summary>Decodes Base32 text; padding, spaces and lower case are accepted.</summary>
    public static byte[] ToBytes(string input)
    {
        ArgumentNullException.ThrowIfNull(input);
        var text = input.Replace(" ", string.Empty).TrimEnd('=').ToUpperInvariant();
        return text.Length == 0 ? [] : OtpNet.Base32Encoding.ToBytes(text);
    }

    // Encodes without '=' padding, as authenticator apps and otpauth:// URIs expect.
    internal static string ToString(byte[] input) => OtpNet.Base32Encoding.ToString(input).TrimEnd('=');
}
