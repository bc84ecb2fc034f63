/*
 * Code-behind for a menu entry component, which receives the single menu item it shows from its
 * parent component through the Item parameter.
 */
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Client.Helpers;

namespace SystemManagement.Client.Shared;

[Authorize]
public partial class MenuItemComponent
{
    [Parameter]
    public GetMenuItemResponse Item { get; set; }
}
