using Ardalis.Specification;
using Google.Authenticator;
using MediatR;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.InternalUser.Commands;


public class LoginWithGoogleAuthenticatorCommand : IRequest<IResult<TokenResponse>>
{
    public string GoogleCode { get; set; } = string.Empty;

    public string UserName { get; set; } = string.Empty;

    public string Password { get; set; } = string.Empty;
}
