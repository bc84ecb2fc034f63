/*
 * Adds or updates stub voter alerts and reads them all or by id, forwarding each request to
 * MediatR and returning the result in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.StubsVoterAlerts.Commands;
using SystemManagement.Application.Features.StubsVoterAlerts.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class StubsVoterAlertsController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(AddUpdateStubsVoterAlertsCommand))]
    public async Task<IActionResult> AddUpdateStubsVoterAlertsCommand(AddUpdateStubsVoterAlertsCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetAllStubsVoterAlertsQuery))]
    public async Task<IActionResult> GetAllStubsVoterAlertsQuery() => Ok(await mediator.Send(new GetAllStubsVoterAlertsQuery()));

    /// <summary>
    /// The body binds to the query type itself, so its JSON member names must match that type's
    /// properties, compared without regard to case under the web defaults.
    /// </summary>
    [HttpPost(nameof(GetStubsVoterAlertsByIdQuery))]
    public async Task<IActionResult> GetStubsVoterAlertsByIdQuery(GetStubsVoterAlertsByIdQuery request) => Ok(await mediator.Send(request));
}
