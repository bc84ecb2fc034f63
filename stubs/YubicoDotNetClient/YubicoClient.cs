// Stand-in for the YubicoDotNetClient package, which is not served here. The YubiCloud validation service is
// a sign-in service and is not rebuilt: an OTP of YubiKey form not seen before in this process is Ok.
using System.Collections.Concurrent;

namespace YubicoDotNetClient;

public class YubicoClient
{
    private const string ModhexAlphabet = "cbdefghijklnrtuv";

    // OTPs already answered Ok, shared by every client in the process, so a second use is a replay.
    private static readonly ConcurrentDictionary<string, byte> SeenOtps = new(StringComparer.Ordinal);

    // The client id and API key are for YubiCloud, which this stand-in does not call.
    public YubicoClient(string clientId, string apiKey)
    {
    }

    /// <summary>
    /// Ok for a modhex OTP of 32 to 48 characters not seen before; BadOtp for any other text;
    /// ReplayedOtp for an OTP already accepted.
    /// </summary>
    public Task<IYubicoResponse> VerifyAsync(string otp)
    {
        var text = (otp ?? string.Empty).Trim().ToLowerInvariant();
        YubicoResponseStatus status;
        if (text.Length is < 32 or > 48 || !text.All(ModhexAlphabet.Contains))
            status = YubicoResponseStatus.BadOtp;
        else if (!SeenOtps.TryAdd(text, 0))
            status = YubicoResponseStatus.ReplayedOtp;
        else
            status = YubicoResponseStatus.Ok;

        return Task.FromResult<IYubicoResponse>(new YubicoResponse(status));
    }

    private sealed record YubicoResponse(YubicoResponseStatus Status) : IYubicoResponse;
}
