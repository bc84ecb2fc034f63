/*
 * Exposes reads and saves of external settings over HTTP. Each action takes its request from the
 * body, passes it to MediatR and returns the handler's answer with Ok.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.ExternalSettings.Commands;
using SystemManagement.Application.Features.ExternalSettings.Queries;

namespace SystemManagement.Server.Controllers;

/// <summary>
/// The class-level Authorize applies to every action here, as none is marked AllowAnonymous.
/// </summary>
[ApiController]
[Authorize]
[Route("api/[controller]")]
public class ExternalSettingsController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// The route segment is the request type's name, so the full path is
    /// api/ExternalSettings/AddUpdateExternalSettingsCommand.
    /// </summary>
    [HttpPost(nameof(AddUpdateExternalSettingsCommand))]
    public async Task<IActionResult> AddUpdateExternalSettingsCommand(AddUpdateExternalSettingsCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetExternalSettingByIdQuery))]
    public async Task<IActionResult> GetExternalSettingByIdQuery(GetExternalSettingByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetExternalSettingsBySystemIdQuery))]
    public async Task<IActionResult> GetExternalSettingsBySystemIdQuery(GetExternalSettingsBySystemIdQuery request) => Ok(await mediator.Send(request));
}
