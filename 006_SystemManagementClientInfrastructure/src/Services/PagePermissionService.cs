/*
 * Fetches the current user's permissions for a named page and keeps the latest answer in
 * Permissions, so components can read it after the call. The user id comes from the authentication
 * state and the system id from ApiClientExtensions.ManagementSystemId.
 */
using Microsoft.AspNetCore.Components.Authorization;
using SystemManagement.Application.Features.PagerPermissions.Queries;
using SystemManagement.Application.Responses.PagePermissions;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class PagePermissionService(HttpClient http, AuthenticationStateProvider authState) : IPagePermissionService
{
    /// <summary>
    /// Holds a new, empty response before any fetch. Each GetPagePermissions call replaces it, so
    /// it reflects only the most recently requested page.
    /// </summary>
    public GetPagePermissionsResponse Permissions { get; private set; } = new();

    /// <summary>
    /// A failed answer leaves every permission false.
    /// </summary>
    public async Task<IResult<GetPagePermissionsResponse>> GetPagePermissions(string pageName)
    {
        // The user id is awaited before the query is built, so the request goes out only after the
        // authentication state has been read.
        var result = await http.PostRequestAsync<Result<GetPagePermissionsResponse>>(
            new GetPagePermissionsQuery(await authState.GetUserIdAsync(), ApiClientExtensions.ManagementSystemId, pageName));
        Permissions = result.Succeeded && result.Data is not null ? result.Data : new();
        // The caller still gets the full result, including its success flag, alongside the stored
        // copy.
        return result;
    }
}
