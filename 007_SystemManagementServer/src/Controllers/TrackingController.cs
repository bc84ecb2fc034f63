/*
 * Fetches tracking records by an external or an internal account id, sending the posted query
 * through MediatR and returning the result in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.Tracking.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class TrackingController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// Both actions share the api/Tracking prefix, and only the final route segment tells them
    /// apart.
    /// </summary>
    [HttpPost(nameof(GetTrackingByExternalAccountIdQuery))]
    public async Task<IActionResult> GetTrackingByExternalAccountIdQuery(GetTrackingByExternalAccountIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetTrackingByInternalAccountIdQuery))]
    public async Task<IActionResult> GetTrackingByInternalAccountIdQuery(GetTrackingByInternalAccountIdQuery request) => Ok(await mediator.Send(request));
}
