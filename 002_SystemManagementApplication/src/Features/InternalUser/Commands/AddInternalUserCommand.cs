/*
 * Creates an internal account from an AddInternalUserCommand sent through MediatR. The handler
 * rejects an email that already matches an account. It then builds the entity with a random
 * 128-character password and an expiration date one day in the past, adds one role link per
 * requested role id, and commits through the unit of work. Finally it reads the new account back,
 * projected to GetInternalUserResponse. Any exception is logged and turned into a failed result
 * rather than rethrown.
 */
using Ardalis.Specification;
using MediatR;
using Microsoft.Extensions.Logging;
using PasswordGenerator;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.InternalUser.Commands;
public class AddInternalUserCommand : IRequest<IResult<GetInternalUserResponse>>
{
    public string Email { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public bool IsMfaEnabled { get; set; }
    /// <summary>
    /// Being a set, a role id given twice yields only one role link, and it starts empty so a
    /// command without roles adds none.
    /// </summary>
    public HashSet<int> RoleIds { get; set; } = new();
    public int OrganizationId { get; set; }
    public int TrackingId { get; set; }
}


internal class AddInternalUserCommandHandler : IRequestHandler<AddInternalUserCommand, IResult<GetInternalUserResponse>>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<AddInternalUserCommand> _logger;

    public AddInternalUserCommandHandler(IUnitOfWork unitOfWork, ILogger<AddInternalUserCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<IResult<GetInternalUserResponse>> Handle(AddInternalUserCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // Looks up an existing account through InternalUserByEmailSpec; any match ends the
            // handler before anything is written.
            var check = await _unitOfWork.Repository<Domain.Entities.InternalAccount>()
                .WithSpecAsync(new InternalUserByEmailSpec(command.Email));

            if (check != null)
            {
                return await Result<GetInternalUserResponse>.FailAsync("An account with that email already exists.");
            }

            // The generated password is hashed into the entity and not returned to the caller.
            var pwd = new Password().IncludeLowercase().IncludeUppercase().IncludeSpecial()
                .LengthRequired(128);
            // One timestamp is shared by the account and every role link, so creation, last login
            // and role dates all match.
            DateTime time = DateTime.UtcNow;

            // Expiration is creation time minus one day, e.g. created at 10:00 UTC expires at
            // 10:00 UTC the day before, so the expiry check in LoginInternalUserCommand rejects
            // the first password login and points to the reset process; Login is stored trimmed.
            var user = new Domain.Entities.InternalAccount
            {
                CreatedDatetime = time,
                LastLogin = time,
                PasswordExpirationDate = time.AddDays(-1),
                FirstName = command.FirstName,
                FkInternalAccountAccountOrgId = command.OrganizationId,
                LastName = command.LastName,
                Login = command.Email.Trim(),
                PasswordHash = PasswordHasher.HashPassword(pwd.Next()),
                PasswordSalt = string.Empty,
                TrackingId = command.TrackingId,
                IsAccountDisabled = false
            };


            // Each distinct role id becomes one InternalAccountRole stamped with the shared time
            // and the command's tracking id, saved with the account by the single commit below.
            if (command.RoleIds.Any())
            {
                foreach (var role in command.RoleIds)
                {
                    user.InternalAccountRoles?.Add(new InternalAccountRole
                    {
                        CreatedDate = time,
                        FkInternalAccountRoleSystemRoleId = role,
                        ModifiedDate = time,
                        TrackingId = command.TrackingId
                    });
                }
            }

            await _unitOfWork.Repository<Domain.Entities.InternalAccount>().AddAsync(user);
            // The read-back below uses user.InternalAccountId after this commit, so it looks up
            // the id the store assigned on save.
            await _unitOfWork.Commit(cancellationToken);


            var response = await _unitOfWork.Repository<Domain.Entities.InternalAccount>()
                .WithSpecAsync<GetInternalUserResponse>(new InternalUserByIdSpec(user.InternalAccountId, false));

            // A null projection here is reported as a failure even though the commit has already
            // run.
            if (response == null)
            {
                return await Result<GetInternalUserResponse>.FailAsync("Failed to create user");
            }

            return await Result<GetInternalUserResponse>.SuccessAsync(response);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to update user");
            return await Result<GetInternalUserResponse>.FailAsync("An error has occured updating user");
        }
    }
}
