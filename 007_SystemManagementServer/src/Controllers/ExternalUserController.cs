/*
 * HTTP endpoints for external users. Each action accepts a request, forwards it to MediatR and
 * wraps the handler's result in Ok, so the HTTP status is 200 whatever that result reports. The
 * class requires the "SignedIn" policy, but the login, registration, password reset and
 * pass-through authentication actions are marked AllowAnonymous and skip it. The
 * forgotten-password action takes a separate body record and builds its command from that record.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Features.ExternalUser.Commands;
using SystemManagement.Application.Features.ExternalUser.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize(Policy = "SignedIn")]
[Route("api/[controller]")]
public class ExternalUserController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// Needs the SignedIn policy, unlike the anonymous actions further down.
    /// </summary>
    [HttpPost(nameof(ChangeEmailAddressCommand))]
    public async Task<IActionResult> ChangeEmailAddressCommand(ChangeEmailAddressCommand request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Body shape for the forgotten-password action; its two fields are copied into the command in
    /// the same order.
    /// </summary>
    public record ExternalForgotEmailPasswordBody(int Id, string Website);

    /// <summary>
    /// Open to anonymous callers, and the command is built from the body record rather than bound
    /// directly.
    /// </summary>
    [AllowAnonymous]
    [HttpPost(nameof(ExternalForgotEmailPasswordCommand))]
    public async Task<IActionResult> ExternalForgotEmailPasswordCommand(ExternalForgotEmailPasswordBody body) =>
        Ok(await mediator.Send(new ExternalForgotEmailPasswordCommand(body.Id, body.Website)));

    [HttpPost(nameof(GetExternalUserByIdQuery))]
    public async Task<IActionResult> GetExternalUserByIdQuery(GetExternalUserByIdQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetExternalUserByLoginQuery))]
    public async Task<IActionResult> GetExternalUserByLoginQuery(GetExternalUserByLoginQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetExternalUserByRegistrantIdQuery))]
    public async Task<IActionResult> GetExternalUserByRegistrantIdQuery(GetExternalUserByRegistrantIdQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// The search and voter-id lookups stay behind the SignedIn policy.
    /// </summary>
    [HttpPost(nameof(GetExternalUsersBySearchTermQuery))]
    public async Task<IActionResult> GetExternalUsersBySearchTermQuery(GetExternalUsersBySearchTermQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetExternalUsersByVoterIdsQuery))]
    public async Task<IActionResult> GetExternalUsersByVoterIdsQuery(GetExternalUsersByVoterIdsQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// This action and the four that follow accept calls without the SignedIn policy.
    /// </summary>
    [AllowAnonymous]
    [HttpPost(nameof(LoginExternalUserCommand))]
    public async Task<IActionResult> LoginExternalUserCommand(LoginExternalUserCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(LoginWithTokenAndIdCommand))]
    public async Task<IActionResult> LoginWithTokenAndIdCommand(LoginWithTokenAndIdCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(PassThruAuthenticationCommand))]
    public async Task<IActionResult> PassThruAuthenticationCommand(PassThruAuthenticationCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(RegisterExternalUserCommand))]
    public async Task<IActionResult> RegisterExternalUserCommand(RegisterExternalUserCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(ResetExternalUserPasswordCommand))]
    public async Task<IActionResult> ResetExternalUserPasswordCommand(ResetExternalUserPasswordCommand request) => Ok(await mediator.Send(request));
}
