namespace SystemManagement.Application.Requests.Identity;

/// <summary>
/// The YubiKey multifactor dialog's form model.
/// </summary>
public class YubiKeyMfaRequest
{
}
