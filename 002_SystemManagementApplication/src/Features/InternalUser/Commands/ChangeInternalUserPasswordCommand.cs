/*
 * Changes the password of the signed-in internal user. The account is found by the id from
 * ICurrentUserService, not by anything in the request. The current password is checked against the
 * stored hash, and only then are the new hash and a fresh expiration date written and committed.
 * Lookup and validation failures return plain failed results, and exceptions are logged and also
 * become a failed result.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Requests.Authentication;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Infrastructure.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using System;
using System.Threading;
using System.Threading.Tasks;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.InternalUser.Commands;


/// <summary>
/// Wraps the ChangePasswordRequest that supplies CurrentPassword, NewPassword and
/// PasswordExpirationTime.
/// </summary>
public record ChangeInternalUserPasswordCommand(ChangePasswordRequest request) : IRequest<IResult>;

internal class ChangeInternalUserPasswordCommandHandler : IRequestHandler<ChangeInternalUserPasswordCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<ChangeInternalUserPasswordCommand> _logger;
    private readonly ICurrentUserService _currentUserService;
    public ChangeInternalUserPasswordCommandHandler(IUnitOfWork unitOfWork, ILogger<ChangeInternalUserPasswordCommand> logger, ICurrentUserService currentUserService)
    {
        _unitOfWork = unitOfWork;
        _currentUserService = currentUserService;
        _logger = logger;
    }

    public async Task<IResult> Handle(ChangeInternalUserPasswordCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var account = await _unitOfWork.Repository<Domain.Entities.InternalAccount>()
                .WithSpecAsync(new InternalUserByIdSpec(_currentUserService.UserId, false));
            if (account == null)
            {
                return Result.Fail("User not found");
            }
            
            // A wrong current password returns before any field is modified, so nothing reaches
            // the commit.
            if (!PasswordHasher.ValidatePassword(command.request.CurrentPassword, account.PasswordHash))
            {
                return Result.Fail("Current password is invalid.");
            }

            account.PasswordExpirationDate = null;

            account.PasswordHash = PasswordHasher.HashPassword(command.request.NewPassword);
            // Expiration counts whole days from today's UTC midnight: PasswordExpirationTime 90 on
            // a change at 15:00 gives midnight 90 days later, while 0 gives today's midnight,
            // already past for the login expiry check.
            account.PasswordExpirationDate = DateTime.UtcNow.Date.AddDays(command.request.PasswordExpirationTime);
            
            // Changes to the loaded account are persisted only by this commit on the same unit of
            // work that loaded it.
            await _unitOfWork.Commit(cancellationToken);

            return await Result.SuccessAsync("Password Changed");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to change internal user password");
            return Result.Fail("An error has occured changing password.");
        }
    }
}
