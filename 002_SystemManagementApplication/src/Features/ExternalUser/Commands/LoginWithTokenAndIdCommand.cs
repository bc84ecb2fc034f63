/*
 * Confirms that a token and a registrant id belong to the same external account, and that the
 * account is enabled and verified. The handler first checks that some account has the registrant
 * id. It then reads a public account id from the token through IExternalTokenService and reloads
 * that account. That account must match the registrant id, be enabled and be verified. Any
 * exception is logged and turned into a generic failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands
{
    public class LoginWithTokenAndIdCommand : IRequest<Result<bool>>
    {
        public string Token { get; set; }
        public int RegistrantId { get; set; }
    }

    internal class LoginWithTokenAndIdCommandHandler : IRequestHandler<LoginWithTokenAndIdCommand, Result<bool>>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly IExternalTokenService _tokenService;
        private readonly ILogger<LoginWithTokenAndIdCommand> _logger;

        public LoginWithTokenAndIdCommandHandler(IUnitOfWork unitOfWork, IExternalTokenService tokenService, ILogger<LoginWithTokenAndIdCommand> logger)
        {
            _unitOfWork = unitOfWork;
            _tokenService = tokenService;
            _logger = logger;
        }

        public async Task<Result<bool>> Handle(LoginWithTokenAndIdCommand command, CancellationToken cancellationToken)
        {
            try
            {
                //Validate registrant id
                var user = await _unitOfWork.Repository<Domain.Entities.PublicAccount>().WithSpecAsync(new ExternalUserByRegistrantIdSpec(command.RegistrantId));
                // This lookup only proves the registrant id exists. The account that is actually
                // compared later comes from the token, not from this variable.
                if (user == null)
                    return await Result<bool>.FailAsync("Invalid registrant id");

                //Get public account id from token
                Result<int> publicAccountIdResult = await _tokenService.GetPublicAccountIdFromToken(command.Token);
                // The id used in the next lookup is read from this Result's Data.
                if (publicAccountIdResult == null)
                    return await Result<bool>.FailAsync("Invalid public account id");

                //Get public account by public account id after token validation
                var publicAccount = await _unitOfWork.Repository<Domain.Entities.PublicAccount>().WithSpecAsync(new ExternalUserByIdSpec(publicAccountIdResult.Data));
                if (publicAccount == null)
                    return await Result<bool>.FailAsync("Invalid public account id");

                //Verify that registrant id is same with public account id
                if (publicAccount.FkPublicAccountRegistrantId != command.RegistrantId)
                    return await Result<bool>.FailAsync("Invalid registrant id");

                // As in the reset-email handler, a null disabled flag counts as disabled.
                if (publicAccount.IsAccountDisabled.GetValueOrDefault(true))
                    return await Result<bool>.FailAsync("Public account is disabled");

                // GetValueOrDefault() turns null into false, so an account whose verification
                // state is unknown fails here as well.
                if (!publicAccount.IsVerified.GetValueOrDefault())
                    return await Result<bool>.FailAsync("Public account is not verified");

                return await Result<bool>.SuccessAsync(true);
            }
            catch (Exception ex)
            {
                // Exceptions from either lookup or from the token service end up here and are
                // logged under one fixed message.
                _logger.LogError(ex, "Log In With Token and Registrant Id");
                return await Result<bool>.FailAsync("Error logging in with token and registrant id.");
            }

        }
    }
}
