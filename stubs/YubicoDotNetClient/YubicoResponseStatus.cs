// Stand-in for the YubicoDotNetClient package, which is not served here: the outcome of an OTP check.
namespace YubicoDotNetClient;

public enum YubicoResponseStatus
{
    Ok,
    BadOtp,
    ReplayedOtp,
}
