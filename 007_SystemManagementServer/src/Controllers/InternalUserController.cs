/*
 * HTTP endpoints for internal users. They cover creating and updating users, password changes and
 * resets, a paged user list, role lookups, and several ways to log in, including authenticator
 * apps and YubiKey one-time passwords. Each action sends a request to MediatR and wraps the answer
 * in Ok. The class requires an authenticated caller, while the authenticator setup, login,
 * reset-email, reset and pass-through actions are AllowAnonymous. Two actions build their requests
 * from body records, and the YubiKey action fills in credentials from injected configuration
 * before sending.
 */
using MediatR;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using SystemManagement.Application.Configurations;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.InternalUser.Queries;

namespace SystemManagement.Server.Controllers;

[ApiController]
[Authorize]
[Route("api/[controller]")]
public class InternalUserController(IMediator mediator) : ControllerBase
{
    /// <summary>
    /// Creating users requires an authenticated caller.
    /// </summary>
    [HttpPost(nameof(AddInternalUserCommand))]
    public async Task<IActionResult> AddInternalUserCommand(AddInternalUserCommand request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(ChangeInternalUserPasswordCommand))]
    public async Task<IActionResult> ChangeInternalUserPasswordCommand(ChangeInternalUserPasswordCommand request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Body for the paged user list; SearchString and OrderBy may be omitted and then arrive as
    /// null.
    /// </summary>
    public record GetAllInternalUsersBody(int PageNumber, int PageSize, string? SearchString, string[]? OrderBy);

    /// <summary>
    /// The null-forgiving operators only affect compiler checks, so a null search string or order
    /// list passes into the query as null.
    /// </summary>
    [HttpPost(nameof(GetAllInternalUsersQuery))]
    public async Task<IActionResult> GetAllInternalUsersQuery(GetAllInternalUsersBody body) =>
        Ok(await mediator.Send(new GetAllInternalUsersQuery(body.PageNumber, body.PageSize, body.SearchString!, body.OrderBy!)));

    /// <summary>
    /// Anonymous, as is the Microsoft authenticator setup further down.
    /// </summary>
    [AllowAnonymous]
    [HttpPost(nameof(GetGoogleAuthenticatorSetupQuery))]
    public async Task<IActionResult> GetGoogleAuthenticatorSetupQuery(GetGoogleAuthenticatorSetupQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetInternalUserByLoginQuery))]
    public async Task<IActionResult> GetInternalUserByLoginQuery(GetInternalUserByLoginQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetInternalUserQuery))]
    public async Task<IActionResult> GetInternalUserQuery(GetInternalUserQuery request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(GetMicrosoftAuthenticatorSetupQuery))]
    public async Task<IActionResult> GetMicrosoftAuthenticatorSetupQuery(GetMicrosoftAuthenticatorSetupQuery request) => Ok(await mediator.Send(request));

    [HttpPost(nameof(GetUserRolesBySystemQuery))]
    public async Task<IActionResult> GetUserRolesBySystemQuery(GetUserRolesBySystemQuery request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Body for the reset-password email; Id, Website and IsUserCreation go into the command in
    /// that order.
    /// </summary>
    public record InternalSendResetPasswordEmailBody(int Id, string Website, bool IsUserCreation);

    [AllowAnonymous]
    [HttpPost(nameof(InternalSendResetPasswordEmailCommand))]
    public async Task<IActionResult> InternalSendResetPasswordEmailCommand(InternalSendResetPasswordEmailBody body) =>
        Ok(await mediator.Send(new InternalSendResetPasswordEmailCommand(body.Id, body.Website, body.IsUserCreation)));

    /// <summary>
    /// The login actions from here through LoginWithYubiKeyOtpCommand all accept anonymous calls.
    /// </summary>
    [AllowAnonymous]
    [HttpPost(nameof(LoginInternalUserCommand))]
    public async Task<IActionResult> LoginInternalUserCommand(LoginInternalUserCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(LoginWithGoogleAuthenticatorCommand))]
    public async Task<IActionResult> LoginWithGoogleAuthenticatorCommand(LoginWithGoogleAuthenticatorCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(LoginWithMicrosoftAuthenticatorCommand))]
    public async Task<IActionResult> LoginWithMicrosoftAuthenticatorCommand(LoginWithMicrosoftAuthenticatorCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(LoginWithTokenAndEmailCommand))]
    public async Task<IActionResult> LoginWithTokenAndEmailCommand(LoginWithTokenAndEmailCommand request) => Ok(await mediator.Send(request));

    /// <summary>
    /// The configuration object is resolved from the service container, not from the request body.
    /// </summary>
    [AllowAnonymous]
    [HttpPost(nameof(LoginWithYubiKeyOtpCommand))]
    public async Task<IActionResult> LoginWithYubiKeyOtpCommand(LoginWithYubiKeyOtpCommand request, [FromServices] YubiKeyConfiguration yubiKey)
    {
        // The client never sets these; they come from configuration.
        (request.ClientId, request.ApiKey) = (yubiKey.ClientId, yubiKey.ApiKey);
        // By this point ClientId and ApiKey hold the configured values, overwriting anything the
        // caller posted in those fields.
        return Ok(await mediator.Send(request));
    }

    /// <summary>
    /// The command type here comes from the InternalUser namespace. Its route,
    /// api/InternalUser/PassThruAuthenticationCommand, keeps it apart from the external user action
    /// of the same name.
    /// </summary>
    [AllowAnonymous]
    [HttpPost(nameof(PassThruAuthenticationCommand))]
    public async Task<IActionResult> PassThruAuthenticationCommand(PassThruAuthenticationCommand request) => Ok(await mediator.Send(request));

    [AllowAnonymous]
    [HttpPost(nameof(ResetInternalUserPasswordCommand))]
    public async Task<IActionResult> ResetInternalUserPasswordCommand(ResetInternalUserPasswordCommand request) => Ok(await mediator.Send(request));

    /// <summary>
    /// Updating a user requires an authenticated caller, as do the lookup actions above.
    /// </summary>
    [HttpPost(nameof(UpdateInternalUserCommand))]
    public async Task<IActionResult> UpdateInternalUserCommand(UpdateInternalUserCommand request) => Ok(await mediator.Send(request));
}
