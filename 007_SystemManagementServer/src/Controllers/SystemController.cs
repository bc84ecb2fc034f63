/*
 * Looks up systems for internal users, either all of them, one by id, or one by internal name,
 * each through a MediatR query answered in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.System.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class SystemController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(GetAllSystemsQuery))]
    public async Task<IActionResult> GetAllSystemsQuery() => Ok(await mediator.Send(new GetAllSystemsQuery()));

    [HttpPost(nameof(GetSystemByIdQuery))]
    public async Task<IActionResult> GetSystemByIdQuery(GetSystemByIdQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Reads stay POST, so lookup values travel in the body, not the URL.
    /// </summary>
    [HttpPost(nameof(GetSystemByInternalNameQuery))]
    public async Task<IActionResult> GetSystemByInternalNameQuery(GetSystemByInternalNameQuery request) => Ok(await mediator.Send(request));
}
