/*
 * Sets a new password for a public account from a reset request that carries an email, a reset id
 * and the new password. The handler loads the account by email and refuses a missing or disabled
 * account. It then requires the stored reset id to equal the request's id. Next it clears that id,
 * stores a hash of the new password and commits through the unit of work. Any exception is logged
 * and becomes a generic failed result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Specifications.ExternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.ExternalUser.Commands;

public record ResetExternalUserPasswordCommand(ResetPasswordRequest request) : IRequest<IResult>;

class ResetExternalUserPasswordCommandHandler : IRequestHandler<ResetExternalUserPasswordCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<ResetExternalUserPasswordCommand> _logger;

    public ResetExternalUserPasswordCommandHandler(IUnitOfWork unitOfWork, ILogger<ResetExternalUserPasswordCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<IResult> Handle(ResetExternalUserPasswordCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var user = await _unitOfWork.Repository<Domain.Entities.PublicAccount>()
            .WithSpecAsync(new ExternalUserByLoginSpec(command.request.Email));

            if (user is null)
            {
                return Shared.Wrapper.Result.Fail("User not found");
            }

            // A null IsAccountDisabled counts as disabled here, so only an explicit false lets the
            // reset go on.
            if (user.IsAccountDisabled.GetValueOrDefault(true))
            {
                return Shared.Wrapper.Result.Fail("User account is disabled");
            }

            // Only the id that the account's last reset mail carried sets a new password, once.
            if (user.ResetPasswordId is null || user.ResetPasswordId != command.request.Id)
            {
                return Shared.Wrapper.Result.Fail("Invalid reset link");
            }

            user.ResetPasswordId = null;

            user.PasswordHash = PasswordHasher.HashPassword(command.request.NewPassword);

            // The cleared id and the new hash are saved in one commit; if the commit throws, the
            // catch reports failure.
            await _unitOfWork.Commit(cancellationToken);

            return await Shared.Wrapper.Result.SuccessAsync("Password Reset");

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to reset external user password");
            return Shared.Wrapper.Result.Fail("An error has occured restting password.");
        }
        
    }
}
