/*
 * Returns system values for one category: the posted query goes through MediatR and its result
 * comes back in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.SystemValues.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class SystemValuesController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(GetSystemValuesByCategoryIdQuery))]
    public async Task<IActionResult> GetSystemValuesByCategoryIdQuery(GetSystemValuesByCategoryIdQuery request) => Ok(await mediator.Send(request));
}
