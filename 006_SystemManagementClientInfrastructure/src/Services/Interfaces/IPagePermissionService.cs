using SystemManagement.Application.Responses.PagePermissions;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IPagePermissionService
{
    /// <summary>
    /// The signed-in user's permissions on the page last asked for; all false until then.
    /// </summary>
    GetPagePermissionsResponse Permissions { get; }

    Task<IResult<GetPagePermissionsResponse>> GetPagePermissions(string pageName);
}
