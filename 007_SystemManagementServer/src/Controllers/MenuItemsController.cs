/*
 * HTTP endpoints for menu items, all behind the class-level Authorize. Each forwards its bound
 * request to MediatR and wraps the answer in Ok.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.MenuItems.Commands;
using SystemManagement.Application.Features.MenuItems.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class MenuItemsController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(AddUpdateMenuItemCommand))]
    public async Task<IActionResult> AddUpdateMenuItemCommand(AddUpdateMenuItemCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetMenuItemsByIdQuery))]
    public async Task<IActionResult> GetMenuItemsByIdQuery(GetMenuItemsByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetMenuItemsBySystemIdQuery))]
    public async Task<IActionResult> GetMenuItemsBySystemIdQuery(GetMenuItemsBySystemIdQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Receives the query that the client MenuItemService builds from the user id, system id,
    /// system name and auth token.
    /// </summary>
    [HttpPost(nameof(GetMenuItemsByUserIdQuery))]
    public async Task<IActionResult> GetMenuItemsByUserIdQuery(GetMenuItemsByUserIdQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Serves the client's GetPreviewMenuItems, keyed by system id.
    /// </summary>
    [HttpPost(nameof(GetMenuItemsPreviewQuery))]
    public async Task<IActionResult> GetMenuItemsPreviewQuery(GetMenuItemsPreviewQuery request) => Ok(await mediator.Send(request));
}
