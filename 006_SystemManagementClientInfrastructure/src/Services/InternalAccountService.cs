/*
 * Client side of the staff-account API. Most members build a command or query, post it through the
 * shared HttpClient's PostRequestAsync and return the server's result. CurrentUserId and
 * CurrentUser read the injected AuthenticationStateProvider instead, and GetTrackingId first
 * awaits that user id and then posts a query with it. The MFA logins reduce their result to a
 * token with TokenOf. SendCreatePasswordEmail posts an anonymous object with the command type
 * given separately, and takes the site address from the HttpClient's BaseAddress with any trailing
 * '/' removed.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Features.Tracking.Queries;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Requests.Authentication;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Responses.Tracking;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class InternalAccountService(HttpClient http, AuthenticationStateProvider authState) : IInternalAccountService
{
    /// <summary>
    /// The issuer name shown in the authenticator app.
    /// </summary>
    private const string AuthenticatorAppName = "Security";

    /// <summary>
    /// Returns the whole result, because the caller must read the failure message to learn whether
    /// an MFA step follows.
    /// </summary>
    public async Task<IResult<TokenResponse>> Login(LoginInternalUserCommand command) =>
        await http.PostRequestAsync<Result<TokenResponse>>(command);

    /// <summary>
    /// This and the next two logins post the same way and differ only in the command type.
    /// </summary>
    public async Task<string?> GoogleAuthenticatorLogin(LoginWithGoogleAuthenticatorCommand command) =>
        TokenOf(await http.PostRequestAsync<Result<TokenResponse>>(command));

    public async Task<string?> MicrosoftAuthenticatorLogin(LoginWithMicrosoftAuthenticatorCommand command) =>
        TokenOf(await http.PostRequestAsync<Result<TokenResponse>>(command));

    public async Task<string?> YubikeyLogin(LoginWithYubiKeyOtpCommand command) =>
        TokenOf(await http.PostRequestAsync<Result<TokenResponse>>(command));

    /// <summary>
    /// Both setup queries send AuthenticatorAppName as the issuer along with the account's email.
    /// </summary>
    public async Task<IResult<GoogleAuthenticatorSetupResponse>> GetGoogleAuthenticatorSetup(string email) =>
        await http.PostRequestAsync<Result<GoogleAuthenticatorSetupResponse>>(new GetGoogleAuthenticatorSetupQuery(email, AuthenticatorAppName));

    public async Task<IResult<MicrosoftAuthenticatorSetupResponse>> GetMicrosoftAuthenticatorSetup(string email) =>
        await http.PostRequestAsync<Result<MicrosoftAuthenticatorSetupResponse>>(new GetMicrosoftAuthenticatorSetupQuery(email, AuthenticatorAppName));

    public Task<int> CurrentUserId() => authState.GetUserIdAsync();

    public async Task<ClaimsPrincipal> CurrentUser() => (await authState.GetAuthenticationStateAsync()).User;

    /// <summary>
    /// The signed-in user's tracking row id (the server creates the row when missing); 0 when it
    /// cannot be had.
    /// </summary>
    public async Task<int> GetTrackingId() =>
        (await http.PostRequestAsync<Result<GetTrackingByInternalAccountIdResponse>>(new GetTrackingByInternalAccountIdQuery(await CurrentUserId()))).Data?.Id ?? 0;

    /// <summary>
    /// The two fixed arguments after the id are the same on every call.
    /// </summary>
    public async Task<IResult<GetInternalUserResponse>> GetUser(int userId) =>
        await http.PostRequestAsync<Result<GetInternalUserResponse>>(new GetInternalUserQuery(userId, true, string.Empty));

    /// <summary>
    /// The query's properties are what the Server takes (its constructor's values).
    /// </summary>
    public Task<PaginatedResult<GetAllInternalUsersPagedResponse>> GetUsers(GetAllInternalUsersQuery query) =>
        http.PostRequestAsync<PaginatedResult<GetAllInternalUsersPagedResponse>>(query);

    public async Task<IResult<List<GetUserRoleResponse>>> GetUserRoles(int userId, int systemId) =>
        await http.PostRequestAsync<Result<List<GetUserRoleResponse>>>(new GetUserRolesBySystemQuery(userId, systemId));

    /// <summary>
    /// Unlike UpdateUser, which returns only success and messages, AddUser returns the saved user
    /// as its data.
    /// </summary>
    public async Task<IResult<GetInternalUserResponse>> AddUser(AddInternalUserCommand command) =>
        await http.PostRequestAsync<Result<GetInternalUserResponse>>(command);

    public async Task<IResult> UpdateUser(UpdateInternalUserCommand command) =>
        await http.PostRequestAsync<Result>(command);

    /// <summary>
    /// The e-mail's link leads to this site's /ResetPassword page. The Server takes this command's
    /// constructor values (id, website, isUserCreation).
    /// </summary>
    public async Task<IResult<bool>> SendCreatePasswordEmail(int userId) =>
        await http.PostRequestAsync<Result<bool>>(typeof(InternalSendResetPasswordEmailCommand),
            new { id = userId, website = http.BaseAddress!.ToString().TrimEnd('/'), isUserCreation = true });

    /// <summary>
    /// Wraps the request in its command, so callers deal only with the request type.
    /// </summary>
    public async Task<IResult> ChangePassword(ChangePasswordRequest request) =>
        await http.PostRequestAsync<Result>(new ChangeInternalUserPasswordCommand(request));

    /// <summary>
    /// This is the call the ResetPassword page makes for staff accounts.
    /// </summary>
    public async Task<IResult> ResetPassword(ResetPasswordRequest request) =>
        await http.PostRequestAsync<Result>(new ResetInternalUserPasswordCommand(request));

    /// <summary>
    /// If the result succeeded with Data.Token "abc", it gives "abc"; a success with null Data, or
    /// any failure, gives null.
    /// </summary>
    private static string? TokenOf(IResult<TokenResponse> result) => result.Succeeded ? result.Data?.Token : null;
}
