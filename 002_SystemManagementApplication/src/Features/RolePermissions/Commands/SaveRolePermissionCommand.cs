/*
 * Grants or removes a single permission for a role. The handler looks up the role and permission
 * link first, then sends the request to Create when no link exists or to DataExists when one does.
 * IsEnabled decides the outcome: an enabled request adds a missing link, and a disabled request
 * deletes an existing one. Requests that would not change anything succeed without writing.
 * Exceptions from either branch are caught, logged and returned as a failure.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Responses.RolePermissions;
using SystemManagement.Application.Specifications.Permission;
using SystemManagement.Application.Specifications.Role;
using SystemManagement.Application.Specifications.RolePermission;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.RolePermissions.Commands;

public class SaveRolePermissionCommand : IRequest<IResult>
{
    public int RoleId { get; set; }
    public int PermissionId { get; set; }
    public int TrackingId { get; set; }
    public bool IsEnabled { get; set; }

    public SaveRolePermissionCommand(int roleId, int permissionId, int trackingId, bool isEnabled)
    {
        RoleId = roleId;
        PermissionId = permissionId;
        TrackingId = trackingId;
        IsEnabled = isEnabled;
    }


}

internal class SaveRolePermissionCommandHandler : IRequestHandler<SaveRolePermissionCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<SaveRolePermissionCommand> _logger;

    public SaveRolePermissionCommandHandler(IUnitOfWork unitOfWork, ILogger<SaveRolePermissionCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<IResult> Handle(SaveRolePermissionCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // The result of this lookup only picks the branch; DataExists runs the same query
            // again.
            var existingRolePermission = await _unitOfWork.Repository<SystemRolePermission>().WithSpecAsync(new RolePermissionByRoleIdPermissionIdSpec(command.RoleId, command.PermissionId));
            if (existingRolePermission != null)
            {
                // Example: the link exists and IsEnabled is false, so the link is deleted; if
                // IsEnabled is true, nothing changes and the call succeeds.
                return await DataExists(command, cancellationToken);
            }
            // Example: no link exists and IsEnabled is true, so one is inserted; if IsEnabled is
            // false, the call succeeds with nothing written.
            return await Create(command, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to save the role permission");
            return Result.Fail("An error has occured updating role role permission.");
        }

    }

    private async Task<IResult> Create(SaveRolePermissionCommand command, CancellationToken cancellationToken)
    {
        // Both lookups run before either null check, so the role is reported as missing first when
        // both are absent.
        SystemRole role = await _unitOfWork.Repository<SystemRole>().WithSpecAsync(new RoleByIdSpec(command.RoleId));
        SystemPermission permission = await _unitOfWork.Repository<SystemPermission>().WithSpecAsync(new PermissionByIdSpec(command.PermissionId));
        if (role == null)
        {
            return await Result.FailAsync("Unable to find the role");
        }
        if (permission == null)
        {
            return await Result.FailAsync("Unable to find the permission");
        }

        // The role and permission are checked before this test, so a request to disable an unknown
        // role or permission still fails rather than succeeding quietly.
        if (command.IsEnabled)
        {
            DateTime currentDate = DateTime.UtcNow;
            // The link stores only the two foreign keys, the tracking id, and one shared timestamp
            // for both date fields.
            SystemRolePermission rolePermission = new()
            {
                FkSystemRolePermissionSystemRoleId = command.RoleId,
                FkSystemRolePermissionSystemPermissionId = command.PermissionId,
                TrackingId = command.TrackingId,
                CreatedDate = currentDate,
                ModifiedDate = currentDate
            };
            await _unitOfWork.Repository<SystemRolePermission>().AddAsync(rolePermission);
            await _unitOfWork.Commit(cancellationToken);
            return Result.Success();
        }

        // A disable request with no existing link is treated as already done.
        return Result.Success();
    }

    private async Task<IResult> DataExists(SaveRolePermissionCommand command, CancellationToken cancellationToken)
    {
        // Because of this second lookup, a link removed between the two queries gives "Role
        // permission was not found".
        SystemRolePermission rolePermission = await _unitOfWork.Repository<SystemRolePermission>().WithSpecAsync(new RolePermissionByRoleIdPermissionIdSpec(command.RoleId, command.PermissionId));
        if (rolePermission == null)
        {
            return await Result.FailAsync("Role permission was not found");
        }

        // Enabling a link that already exists writes nothing, and TrackingId is not updated.
        if (command.IsEnabled)
        {
            return Result.Success();
        }
        else
        {
            // The link row is deleted outright, and the deletion takes effect at the Commit that
            // follows.
            await _unitOfWork.Repository<SystemRolePermission>().DeleteAsync(rolePermission);
            await _unitOfWork.Commit(cancellationToken);
            return Result.Success();
        }
    }
}
