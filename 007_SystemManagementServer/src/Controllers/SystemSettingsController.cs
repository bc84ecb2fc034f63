/*
 * Reads and writes system settings through MediatR: a command adds or updates a setting, and three
 * queries fetch by id, by system id, or by system id and internal name. Each handler result
 * returns in an Ok result.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.SystemSettings.Commands;
using SystemManagement.Application.Features.SystemSettings.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class SystemSettingsController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// Any exception from the handler passes straight out, since this action catches nothing.
    /// </summary>
    [HttpPost(nameof(AddUpdateSettingsCommand))]
    public async Task<IActionResult> AddUpdateSettingsCommand(AddUpdateSettingsCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetSettingByIdQuery))]
    public async Task<IActionResult> GetSettingByIdQuery(GetSettingByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetSettingsBySystemIdAndInternalNameQuery))]
    public async Task<IActionResult> GetSettingsBySystemIdAndInternalNameQuery(GetSettingsBySystemIdAndInternalNameQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetSettingsBySystemIdQuery))]
    public async Task<IActionResult> GetSettingsBySystemIdQuery(GetSettingsBySystemIdQuery request) => Ok(await mediator.Send(request));
}
