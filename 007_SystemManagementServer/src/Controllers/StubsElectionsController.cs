/*
 * Supplies a new election id and fetches a stub election by id, each through one MediatR request
 * whose result comes back in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.StubsElections.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class StubsElectionsController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// Takes no body, and the query is created anew on each call.
    /// </summary>
    [HttpPost(nameof(GetNewElectionIdQuery))]
    public async Task<IActionResult> GetNewElectionIdQuery() => Ok(await mediator.Send(new GetNewElectionIdQuery()));

    [HttpPost(nameof(GetStubsElectionsByIdQuery))]
    public async Task<IActionResult> GetStubsElectionsByIdQuery(GetStubsElectionsByIdQuery request) => Ok(await mediator.Send(request));
}
