/*
 * Contract for public-account sign-in, registration and password reset. The ResetPassword page
 * uses it instead of the internal one when the link's type is not 1.
 */
using SystemManagement.Application.Features.ExternalUser.Commands;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

/// <summary>
/// Public (external) accounts.
/// </summary>
public interface IExternalAccountService
{
    Task<IResult<TokenResponse>> Login(LoginExternalUserCommand command);
    Task<IResult<TokenResponse>> Register(RegisterExternalUserCommand command);
    Task<IResult> ResetPassword(ResetPasswordRequest request);
}
