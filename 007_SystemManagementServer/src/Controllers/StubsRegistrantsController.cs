/*
 * Saves and reads stub registrants through MediatR: one command adds or updates, one query lists
 * all, one hands back a new registrant id and one fetches by id, and each answer returns in an Ok
 * result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.StubsRegistrants.Commands;
using SystemManagement.Application.Features.StubsRegistrants.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class StubsRegistrantsController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(AddUpdateStubsRegistrantsCommand))]
    public async Task<IActionResult> AddUpdateStubsRegistrantsCommand(AddUpdateStubsRegistrantsCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetAllStubsRegistrantsQuery))]
    public async Task<IActionResult> GetAllStubsRegistrantsQuery() => Ok(await mediator.Send(new GetAllStubsRegistrantsQuery()));

    /// <summary>
    /// No body is read and nothing is stored here: the id comes entirely from the query's handler.
    /// </summary>
    [HttpPost(nameof(GetNewRegistrantIdQuery))]
    public async Task<IActionResult> GetNewRegistrantIdQuery() => Ok(await mediator.Send(new GetNewRegistrantIdQuery()));

    [HttpPost(nameof(GetStubsRegistrantsByIdQuery))]
    public async Task<IActionResult> GetStubsRegistrantsByIdQuery(GetStubsRegistrantsByIdQuery request) => Ok(await mediator.Send(request));
}
