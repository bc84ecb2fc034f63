/*
 * Client side of the public-account API: each call posts a command through the shared HttpClient's
 * PostRequestAsync and returns the server's Result unchanged.
 */
using SystemManagement.Application.Features.ExternalUser.Commands;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.ClientInfrastructure.Services;

public class ExternalAccountService(HttpClient http) : IExternalAccountService
{
    public async Task<IResult<TokenResponse>> Login(LoginExternalUserCommand command) =>
        await http.PostRequestAsync<Result<TokenResponse>>(command);

    public async Task<IResult<TokenResponse>> Register(RegisterExternalUserCommand command) =>
        await http.PostRequestAsync<Result<TokenResponse>>(command);

    /// <summary>
    /// The page's request is wrapped in ResetExternalUserPasswordCommand here, so callers only ever
    /// build the request type.
    /// </summary>
    public async Task<IResult> ResetPassword(ResetPasswordRequest request) =>
        await http.PostRequestAsync<Result>(new ResetExternalUserPasswordCommand(request));
}
