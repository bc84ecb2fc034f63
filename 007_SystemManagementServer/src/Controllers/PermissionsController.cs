/*
 * Reads and saves permissions: each action forwards one MediatR request and returns the handler's
 * result in an Ok result. Most bodies bind straight to the request type, but the settings check
 * goes through its own body record.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.Permissions.Commands;
using SystemManagement.Application.Features.Permissions.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class PermissionsController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(AddUpdatePermissionCommand))]
    public async Task<IActionResult> AddUpdatePermissionCommand(AddUpdatePermissionCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetAllPermissionsQuery))]
    public async Task<IActionResult> GetAllPermissionsQuery() => Ok(await mediator.Send(new GetAllPermissionsQuery()));

    [HttpPost(nameof(GetPermissionByIdQuery))]
    public async Task<IActionResult> GetPermissionByIdQuery(GetPermissionByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetPermissionsByInternalUserIdQuery))]
    public async Task<IActionResult> GetPermissionsByInternalUserIdQuery(GetPermissionsByInternalUserIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetPermissionsBySystemQuery))]
    public async Task<IActionResult> GetPermissionsBySystemQuery(GetPermissionsBySystemQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Body shape for the settings check, whose fields the action copies positionally into
    /// GetSettingsPermissionQuery, so the order UserId, Location, Type must match that query's
    /// constructor. A JSON member left out binds to its default: 0 for UserId and null for the
    /// strings.
    /// </summary>
    public record GetSettingsPermissionBody(int UserId, string Location, string Type);

    [HttpPost(nameof(GetSettingsPermissionQuery))]
    public async Task<IActionResult> GetSettingsPermissionQuery(GetSettingsPermissionBody body) =>
        Ok(await mediator.Send(new GetSettingsPermissionQuery(body.UserId, body.Location, body.Type)));
}
