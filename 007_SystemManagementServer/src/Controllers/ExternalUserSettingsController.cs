/*
 * HTTP endpoints for external user settings. Each binds a request from the body, sends it through
 * MediatR and returns the handler's answer with Ok, and every action requires the "SignedIn"
 * policy because none is marked AllowAnonymous.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.ExternalUserSettings.Commands;
using SystemManagement.Application.Features.ExternalUserSettings.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize(Policy = "SignedIn")]
[Route("api/[controller]")]
public class ExternalUserSettingsController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// The route is api/ExternalUserSettings/AddUpdateExternalUserSettingsCommand, taken from the
    /// request type's name.
    /// </summary>
    [HttpPost(nameof(AddUpdateExternalUserSettingsCommand))]
    public async Task<IActionResult> AddUpdateExternalUserSettingsCommand(AddUpdateExternalUserSettingsCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetExternalUserSettingByIdQuery))]
    public async Task<IActionResult> GetExternalUserSettingByIdQuery(GetExternalUserSettingByIdQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Two lookups by public account: this one by public account id, and the next by public account
    /// system setting id.
    /// </summary>
    [HttpPost(nameof(GetExternalUserSettingsByPublicAccountIdQuery))]
    public async Task<IActionResult> GetExternalUserSettingsByPublicAccountIdQuery(GetExternalUserSettingsByPublicAccountIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetExternalUserSettingsByPublicAccountSystemSettingIdQuery))]
    public async Task<IActionResult> GetExternalUserSettingsByPublicAccountSystemSettingIdQuery(GetExternalUserSettingsByPublicAccountSystemSettingIdQuery request) => Ok(await mediator.Send(request));
}
