/*
 * Forwards role commands and queries to MediatR handlers and returns each result in an Ok result;
 * every route is a POST under api/Role, reads included.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.Role.Commands;
using SystemManagement.Application.Features.Role.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class RoleController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// A JSON body that cannot be read makes [ApiController] answer 400 before the command is sent.
    /// </summary>
    [HttpPost(nameof(AddUpdateRoleCommand))]
    public async Task<IActionResult> AddUpdateRoleCommand(AddUpdateRoleCommand request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Parameterless: the action creates the query itself, so a POST with an empty body works.
    /// </summary>
    [HttpPost(nameof(GetAllRolesQuery))]
    public async Task<IActionResult> GetAllRolesQuery() => Ok(await mediator.Send(new GetAllRolesQuery()));

    [HttpPost(nameof(GetRoleByIdQuery))]
    public async Task<IActionResult> GetRoleByIdQuery(GetRoleByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetRolePermissionsQuery))]
    public async Task<IActionResult> GetRolePermissionsQuery(GetRolePermissionsQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetRolesBySystemQuery))]
    public async Task<IActionResult> GetRolesBySystemQuery(GetRolesBySystemQuery request) => Ok(await mediator.Send(request));
}
