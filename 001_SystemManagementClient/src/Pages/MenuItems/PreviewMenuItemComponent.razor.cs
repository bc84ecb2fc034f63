/*
 * Receives a single menu item response from its parent as the Item parameter for rendering.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SystemManagement.Application.Responses.MenuItems;

namespace SystemManagement.Client.Pages.MenuItems;

[Authorize]
public partial class PreviewMenuItemComponent
{
    [Parameter]
    public GetMenuItemResponse Item { get; set; }
}
