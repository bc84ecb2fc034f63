/*
 * Client-side reads and saves of menu items over the injected HttpClient, with each call posting a
 * query or command through PostRequestAsync. Most methods make one round trip. GetByUser makes two
 * in order: it first fetches the system whose id is ApiClientExtensions.ManagementSystemId, then
 * passes that system's name into the per-user menu query.
 */
using SystemManagement.Application.Features.MenuItems.Commands;
using SystemManagement.Application.Features.MenuItems.Queries;
using SystemManagement.Application.Features.System.Queries;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Application.Responses.System;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class MenuItemService(HttpClient http) : IMenuItemService
{
    /// <summary>
    /// The user's menu in this client's system; the system's internal name lets the server resolve
    /// menu links kept in its settings.
    /// </summary>
    public async Task<IResult<List<GetMenuItemResponse>>> GetByUser(int userId, string authToken)
    {
        // This request must finish before the second one, because the system's name is an argument
        // of the menu query.
        var system = await http.PostRequestAsync<Result<GetAllSystemsResponse>>(new GetSystemByIdQuery(ApiClientExtensions.ManagementSystemId));
        // If the system lookup returns no data, the name becomes an empty string and the menu
        // request is still sent.
        return await http.PostRequestAsync<Result<List<GetMenuItemResponse>>>(
            new GetMenuItemsByUserIdQuery(userId, ApiClientExtensions.ManagementSystemId, system.Data?.Name ?? string.Empty, authToken));
    }

    public async Task<IResult<List<GetMenuItemsByIdResponse>>> GetBySystem(int systemId) =>
        await http.PostRequestAsync<Result<List<GetMenuItemsByIdResponse>>>(new GetMenuItemsBySystemIdQuery(systemId));

    public async Task<IResult<GetMenuItemsByIdResponse>> GetById(int menuItemId) =>
        await http.PostRequestAsync<Result<GetMenuItemsByIdResponse>>(new GetMenuItemsByIdQuery(menuItemId));

    /// <summary>
    /// Preview items use the same response type as a user's menu, unlike the by-system and by-id
    /// reads.
    /// </summary>
    public async Task<IResult<List<GetMenuItemResponse>>> GetPreviewMenuItems(int systemId) =>
        await http.PostRequestAsync<Result<List<GetMenuItemResponse>>>(new GetMenuItemsPreviewQuery(systemId));

    public async Task<IResult> Save(AddUpdateMenuItemCommand command) =>
        await http.PostRequestAsync<Result>(command);
}
