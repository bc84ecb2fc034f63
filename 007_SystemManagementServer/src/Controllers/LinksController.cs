/*
 * Exposes one authorized endpoint that forwards GetNorbeNorUrlQuery to MediatR and returns the
 * handler's answer with Ok.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.Links.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class LinksController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(GetNorbeNorUrlQuery))]
    public async Task<IActionResult> GetNorbeNorUrlQuery(GetNorbeNorUrlQuery request) => Ok(await mediator.Send(request));
}
