/*
 * HTTP endpoints for reading images by path or by system id and for saving a system image. Each
 * forwards its bound request to MediatR and returns the result with Ok, behind the class-level
 * Authorize.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.Images.Commands;
using SystemManagement.Application.Features.Images.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class ImagesController(IMediator mediator) : ControllerBase
{
    [HttpPost(nameof(GetImageByPathQuery))]
    public async Task<IActionResult> GetImageByPathQuery(GetImageByPathQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Receives the same query type that the client SystemService builds for both icon and
    /// background images, which differ only in the query's type value.
    /// </summary>
    [HttpPost(nameof(GetImageBySystemIdQuery))]
    public async Task<IActionResult> GetImageBySystemIdQuery(GetImageBySystemIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(SaveSystemImageCommand))]
    public async Task<IActionResult> SaveSystemImageCommand(SaveSystemImageCommand request) => Ok(await mediator.Send(request));
}
