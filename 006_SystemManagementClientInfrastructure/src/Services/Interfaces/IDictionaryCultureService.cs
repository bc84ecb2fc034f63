namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

/// <summary>
/// Injected by the sign-in and registration pages; they call nothing on it.
/// </summary>
public interface IDictionaryCultureService
{
}
