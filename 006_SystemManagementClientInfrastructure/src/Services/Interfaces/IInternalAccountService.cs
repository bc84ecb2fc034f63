/*
 * Contract for staff-account work on the client: the sign-in steps, authenticator setup, the
 * signed-in user, user and role management, and password mails and changes. InternalAccountService
 * implements it, and the ResetPassword page uses it when the link's type is 1.
 */
using System.Security.Claims;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Requests.Authentication;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services.Interfaces;

public interface IInternalAccountService
{
    /// <summary>
    /// The first sign-in step; a failure message "[[NEED_MFA]]~~~~~{type|flag|DATA~~~~~}" asks for the MFA step.
    /// </summary>
    Task<IResult<TokenResponse>> Login(LoginInternalUserCommand command);
    /// <summary>
    /// The three MFA logins return only the token string, or null when the step does not succeed,
    /// unlike Login, which returns the whole result.
    /// </summary>
    Task<string?> GoogleAuthenticatorLogin(LoginWithGoogleAuthenticatorCommand command);
    Task<string?> MicrosoftAuthenticatorLogin(LoginWithMicrosoftAuthenticatorCommand command);
    Task<string?> YubikeyLogin(LoginWithYubiKeyOtpCommand command);
    Task<IResult<GoogleAuthenticatorSetupResponse>> GetGoogleAuthenticatorSetup(string email);
    Task<IResult<MicrosoftAuthenticatorSetupResponse>> GetMicrosoftAuthenticatorSetup(string email);
    /// <summary>
    /// The user id and principal come from the client's authentication state provider.
    /// </summary>
    Task<int> CurrentUserId();
    Task<ClaimsPrincipal> CurrentUser();
    Task<int> GetTrackingId();
    Task<IResult<GetInternalUserResponse>> GetUser(int userId);
    Task<PaginatedResult<GetAllInternalUsersPagedResponse>> GetUsers(GetAllInternalUsersQuery query);
    Task<IResult<List<GetUserRoleResponse>>> GetUserRoles(int userId, int systemId);
    Task<IResult<GetInternalUserResponse>> AddUser(AddInternalUserCommand command);
    Task<IResult> UpdateUser(UpdateInternalUserCommand command);
    /// <summary>
    /// Sends the mail for a newly created user, whose link opens the ResetPassword page.
    /// </summary>
    Task<IResult<bool>> SendCreatePasswordEmail(int userId);
    Task<IResult> ChangePassword(ChangePasswordRequest request);
    Task<IResult> ResetPassword(ResetPasswordRequest request);
}
