/*
 * HTTP endpoints for internal settings: add-or-update, lookup by id and lookup by system id. Each
 * forwards the bound request to MediatR and wraps the answer in Ok.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.InternalSettings.Commands;
using SystemManagement.Application.Features.InternalSettings.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class InternalSettingsController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// The route segment is the command's type name, so the path is
    /// api/InternalSettings/AddUpdateInternalSettingsCommand.
    /// </summary>
    [HttpPost(nameof(AddUpdateInternalSettingsCommand))]
    public async Task<IActionResult> AddUpdateInternalSettingsCommand(AddUpdateInternalSettingsCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetInternalSettingByIdQuery))]
    public async Task<IActionResult> GetInternalSettingByIdQuery(GetInternalSettingByIdQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Takes the same query type that the client InternalSettingService sends for GetBySystemId.
    /// </summary>
    [HttpPost(nameof(GetInternalSettingsBySystemIdQuery))]
    public async Task<IActionResult> GetInternalSettingsBySystemIdQuery(GetInternalSettingsBySystemIdQuery request) => Ok(await mediator.Send(request));
}
