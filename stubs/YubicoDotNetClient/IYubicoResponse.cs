// Stand-in for the YubicoDotNetClient package, which is not served here: the answer to
// YubicoClient.VerifyAsync.
namespace YubicoDotNetClient;

public interface IYubicoResponse
{
    YubicoResponseStatus Status { get; }
}
