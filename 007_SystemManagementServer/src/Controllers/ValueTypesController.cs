/*
 * Lists every value type: a new query is sent through MediatR on each call, and the result returns
 * in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.ValueTypes.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class ValueTypesController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(GetAllValueTypesQuery))]
    public async Task<IActionResult> GetAllValueTypesQuery() => Ok(await mediator.Send(new GetAllValueTypesQuery()));
}
