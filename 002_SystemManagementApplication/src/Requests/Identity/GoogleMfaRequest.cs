namespace SystemManagement.Application.Requests.Identity;

/// <summary>
/// The Google multifactor dialog's form model.
/// </summary>
public class GoogleMfaRequest
{
}
