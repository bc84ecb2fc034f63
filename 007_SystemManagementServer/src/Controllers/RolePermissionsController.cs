/*
 * Reads and saves role-permission records: the two queries and the save command each travel
 * through MediatR, and the handler's answer is sent back in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.RolePermissions.Commands;
using SystemManagement.Application.Features.RolePermissions.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class RolePermissionsController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(GetRolePermissionByIdQuery))]
    public async Task<IActionResult> GetRolePermissionByIdQuery(GetRolePermissionByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetRolePermissionByRoleIdQuery))]
    public async Task<IActionResult> GetRolePermissionByRoleIdQuery(GetRolePermissionByRoleIdQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Saving is a POST like the reads, and the controller adds no transaction or check of its own,
    /// so the handler alone decides what is written.
    /// </summary>
    [HttpPost(nameof(SaveRolePermissionCommand))]
    public async Task<IActionResult> SaveRolePermissionCommand(SaveRolePermissionCommand request) => Ok(await mediator.Send(request));
}
