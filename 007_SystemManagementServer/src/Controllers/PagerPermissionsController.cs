/*
 * Answers GetPagePermissionsQuery by sending the posted query through MediatR and returning the
 * handler's result in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.PagerPermissions.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class PagerPermissionsController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// Resolves to POST api/PagerPermissions/GetPagePermissionsQuery, so renaming the class or this
    /// name moves the URL clients post to.
    /// </summary>
    [HttpPost(nameof(GetPagePermissionsQuery))]
    public async Task<IActionResult> GetPagePermissionsQuery(GetPagePermissionsQuery request) => Ok(await mediator.Send(request));
}
