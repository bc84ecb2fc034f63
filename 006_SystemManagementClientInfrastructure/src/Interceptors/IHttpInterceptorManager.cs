namespace SystemManagement.ClientInfrastructure.Interceptors;

/// <summary>
/// While registered, an API answer of 401 sends the user to /admin/logout.
/// </summary>
public interface IHttpInterceptorManager
{
    void RegisterEvent();
    void DisposeEvent();
}
