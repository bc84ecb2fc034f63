/*
 * Checks an external user's username and password and returns a token from the external token
 * service. The account is found by the supplied username, then the password is checked against the
 * stored hash. Only after both checks pass is IExternalTokenService asked to build the
 * TokenResponse.
 */
using MediatR;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Responses.Identity;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands
{
    public record LoginExternalUserCommand : IRequest<Result<TokenResponse>>
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }

    internal class LoginExternalUserCommandHandler : IRequestHandler<LoginExternalUserCommand, Result<TokenResponse>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IExternalTokenService _tokenService;

        public LoginExternalUserCommandHandler(IUnitOfWork unitOfWork, IExternalTokenService tokenService)
        {
            _unitOfWork = unitOfWork;
            _tokenService = tokenService;
        }

        public async Task<Result<TokenResponse>> Handle(LoginExternalUserCommand command, CancellationToken cancellationToken)
        {
            var user = await _unitOfWork.Repository<Domain.Entities.PublicAccount>().WithSpecAsync(new ExternalUserByLoginSpec(command.Username));
            if (user == null)
            {
                return await Result<TokenResponse>.FailAsync("Invalid Credentials.");
            }
            // An unknown user and a wrong password return the same message, so the caller cannot
            // tell which check failed.
            if (!PasswordHasher.ValidatePassword(command.Password, user.PasswordHash))
            {
                return await Result<TokenResponse>.FailAsync("Invalid Credentials.");
            }

            // The token service's Result is passed straight back, including any failure it
            // reports.
            return await _tokenService.GenerateTokenAsync(user);
        }
    }
}
