/*
 * Builds the navigation menu for the current user once, at initialization. It gets the user id
 * from the account service and the auth token from local storage, then asks the menu service for
 * that user's items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Client.Helpers;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.ClientInfrastructure.Services.Interfaces;


namespace SystemManagement.Client.Shared;

[Authorize]
public partial class NavMenu
{
    private List<GetMenuItemResponse> MenuItems;

    [Inject]
    public IInternalAccountService InternalAccountService { get; set; }
    [Inject]
    public IMenuItemService MenuItemService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        var userId = await InternalAccountService.CurrentUserId();
        // A missing token is sent as an empty string instead of null.
        var authToken = await _localStorage.GetItemAsync<string>(StorageConstants.Tokens.AuthToken) ?? string.Empty;

        // The list starts empty, so the markup gets a non-null list even when the request returns
        // null or fails. It is replaced only when the request succeeds.
        MenuItems = new List<GetMenuItemResponse>();
        var result = await MenuItemService.GetByUser(userId, authToken);
        if (result != null && result.Succeeded)
        {
            MenuItems = result.Data;
        }
    }
}
