/*
 * Sets a new password for an internal account from a reset request carrying the account's email, a
 * reset id and the new password. The account is loaded by its trimmed email, must be enabled, and
 * must hold a reset id equal to the one supplied. The id is then cleared, the new password hashed
 * and a new expiry set, all saved in one commit. Exceptions are logged and returned as a generic
 * failure.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Requests;
using SystemManagement.Application.Specifications.Internal;
using SystemManagement.Application.Utilities;

namespace SystemManagement.Application.Features.InternalUser.Commands;

public record ResetInternalUserPasswordCommand(ResetPasswordRequest request) : IRequest<IResult>;

internal class ResetInternalUserPasswordCommandHandler : IRequestHandler<ResetInternalUserPasswordCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<ResetInternalUserPasswordCommand> _logger;

    public ResetInternalUserPasswordCommandHandler(IUnitOfWork unitOfWork, ILogger<ResetInternalUserPasswordCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<IResult> Handle(ResetInternalUserPasswordCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var user = await _unitOfWork.Repository<Domain.Entities.InternalAccount>().WithSpecAsync(new InternalUserByLoginSpec(command.request.Email.Trim()));
            if (user is null) return Result.Fail("User not found");
            if (user.IsAccountDisabled ?? true) return Result.Fail("User account is disabled");
            // Only the id that the account's last reset mail carried sets a new password, once.
            if (user.ResetPasswordId is null || user.ResetPasswordId != command.request.Id) return Result.Fail("Invalid reset link");
            user.ResetPasswordId = null;
            // The new password is trimmed before hashing, matching the trim the login handlers
            // apply before validating, so surrounding spaces never count.
            user.PasswordHash = PasswordHasher.HashPassword(command.request.NewPassword.Trim());
            // Expiry counts from midnight UTC today: a reset at any hour with a
            // PasswordExpirationTime of 90 expires at the start of the 90th day after today.
            user.PasswordExpirationDate = DateTime.UtcNow.Date.AddDays(command.request.PasswordExpirationTime);
            await _unitOfWork.Commit(cancellationToken);
            return await Result.SuccessAsync("Password Reset");
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Failed to reset internal user password");
            return Result.Fail("An error has occured restting password.");
        }
    }
}
