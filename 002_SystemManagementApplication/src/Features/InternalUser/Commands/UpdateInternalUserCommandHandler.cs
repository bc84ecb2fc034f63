/*
 * Updates an internal user's profile, roles and MFA setting, all saved in one commit. Handle loads
 * the user with its roles and removes the ones the command no longer lists, or all of them when it
 * lists none. It then adds a role row for each requested id the user lacks, copies the profile
 * fields and sets or clears the MFA secret. RemoveRoles deletes only roles whose system role
 * belongs to the selected system. GetMfaSecret keeps the stored MFA data unless the MFA type
 * changes. Exceptions, including a role with no matching system role, are logged and returned as a
 * failed result.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Specifications.InternalUser;
using SystemManagement.Application.Specifications.Role;
using SystemManagement.Application.Utilities;
using SystemManagement.Domain.Entities;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Infrastructure.Repositories;
using static SystemManagement.Application.Enums.InternalAccountEnums;
using Microsoft.EntityFrameworkCore;

namespace SystemManagement.Application.Features.InternalUser.Commands;
internal class UpdateInternalUserCommandHandler : IRequestHandler<UpdateInternalUserCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<UpdateInternalUserCommand> _logger;

    public UpdateInternalUserCommandHandler(IUnitOfWork unitOfWork, ILogger<UpdateInternalUserCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<IResult> Handle(UpdateInternalUserCommand command, CancellationToken cancellationToken)
	{
        try
        {
            // The user comes with its roles, and changes to it are tracked for the commit.
            InternalAccount user = await _unitOfWork.Repository<InternalAccount>().WithSpecAsync(new InternalUserByIdSpec(command.UserId, includeRoles: true));
            if (user == null) return Result.Fail("User not found");

            DateTime now = DateTime.UtcNow;
            // With no role ids every current role is a removal candidate, but RemoveRoles still
            // keeps those of other systems.
            if (!command.RoleIds.Any())
            {
                await RemoveRoles(user, user.InternalAccountRoles.ToList(), command.SelectedSystemId);
            }
            else if (user.InternalAccountRoles.Any())
            {
                // A null role id compares as 0. Example: current roles 3 and 5 with requested 5
                // and 7 make 3 a candidate here, and 7 is added below.
                List<InternalAccountRole> rolesToRemove = user.InternalAccountRoles.Where(f => !command.RoleIds.Contains(f.FkInternalAccountRoleSystemRoleId ?? 0)).ToList();
                await RemoveRoles(user, rolesToRemove, command.SelectedSystemId);
            }

            if (command.RoleIds.Any())
            {
                foreach (int userRole in command.RoleIds)
                {
                    var updatedRole = user.InternalAccountRoles?.FirstOrDefault(f => f.FkInternalAccountRoleSystemRoleId == userRole);
                    // Existing roles are left untouched, so they keep their CreatedDate and
                    // TrackingId. No account id is set on a new role; it is attached by being
                    // added to the user's collection.
                    if (updatedRole == null)
                    {
                        user.InternalAccountRoles?.Add(new InternalAccountRole
                        {
                            CreatedDate = now,
                            FkInternalAccountRoleSystemRoleId = userRole,
                            ModifiedDate = now,
                            TrackingId = command.TrackingId
                        });
                    }
                }
            }

            user.FirstName = command.FirstName;
            user.LastName = command.LastName;
            user.FkInternalAccountAccountOrgId = command.OrganizationId;
            user.TrackingId = command.TrackingId;
            user.IsAccountDisabled = command.IsAccountDisabled;
            user.IsMfaEnabled = command.IsMfaEnabled;
            // Turning MFA off discards the secret, so enabling it again builds the MFA data from
            // null.
            if (command.IsMfaEnabled == false) 
            {
                user.MfaSecret = null;
            } else
            {
                user.MfaSecret = GetMfaSecret(command.MfaType, user.MfaSecret);
            }

            await _unitOfWork.Commit(cancellationToken);

            return await Result.SuccessAsync("User updated");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to update user");
            return Result.Fail("An error has occured updating user");
        }
    }

    private string GetMfaSecret(InternalUserMfaEnums.MfaTypes mfaType, string? mfaSecret)
{
    var data = new MfaDataHelper(mfaSecret);

    // A matching type keeps the existing Data and HasBeenSet. Switching type resets both, so the
    // new method counts as not yet set.
    if (data.Type != mfaType)
    {
        data.Type = mfaType;
        data.HasBeenSet = false;
        data.Data = string.Empty;
    }

    return data.ToString();
}

    private async Task RemoveRoles(InternalAccount user, List<InternalAccountRole> roles, int systemId)
    {
        //check if the role is in the selected system
        foreach (var role in roles)
        {
            // A null role id is looked up as 0.
            var roleData = await _unitOfWork.Repository<SystemRole>().WithSpecAsync(new RoleByIdSpec(role.FkInternalAccountRoleSystemRoleId ?? 0));
            // Throwing here aborts the whole update before the commit, and Handle's catch turns it
            // into a failed result.
            if (roleData == null) throw new Exception("Unable to find asscoaited role for the internal account role.");
            // Roles from other systems are kept even when the command does not list them.
            if (roleData.FkSystemRoleSystemId == systemId)
            {
                await _unitOfWork.Repository<InternalAccountRole>().DeleteAsync(role);
            }
        }
    }


}
