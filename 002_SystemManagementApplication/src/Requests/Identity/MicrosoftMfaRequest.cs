namespace SystemManagement.Application.Requests.Identity;

/// <summary>
/// The Microsoft multifactor dialog's form model.
/// </summary>
public class MicrosoftMfaRequest
{
}
