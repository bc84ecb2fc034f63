/*
 * Creates a system permission or renames an existing one, choosing create when PermissionId is
 * zero and update otherwise. The handler first checks the name against other permissions and
 * confirms the target system exists. It then either adds a new SystemPermission or edits the one
 * found by id, committing through the unit of work. Any exception is logged and turned into a
 * generic failure, so callers only ever receive an IResult.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.Permission;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Permissions.Commands
{
    /// <summary>
    /// PermissionId doubles as the mode switch: zero means create, and any other value names the
    /// row to update.
    /// </summary>
    public class AddUpdatePermissionCommand : IRequest<IResult>
    {
        public int PermissionId { get; set; }
        public string Name { get; set; } = string.Empty;
        public int SystemId { get; set; }
        public int TrackingId { get; set; }

        public AddUpdatePermissionCommand(int permissionId, string name, int systemId, int trackingId)
        {
            PermissionId = permissionId;
            Name = name;
            SystemId = systemId;
            TrackingId = trackingId;
        }
    }

    internal class AddUpdatePermissionCommandHandler : IRequestHandler<AddUpdatePermissionCommand, IResult>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ILogger<AddUpdatePermissionCommand> _logger;
        private readonly ICurrentUserService _currentUserService;

        public AddUpdatePermissionCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdatePermissionCommand> logger, ICurrentUserService currentUserService)
        {
            _unitOfWork = unitOfWork;
            _logger = logger;
            _currentUserService = currentUserService;
        }

        public async Task<IResult> Handle(AddUpdatePermissionCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // Both lookups run before either result is tested, so the system query is made
                // even when a name clash already decides the outcome.
                var existingpermission = await _unitOfWork.Repository<SystemPermission>().WithSpecAsync(new PermissionByNameSpec(command.Name, command.PermissionId, command.SystemId));
                var system = await _unitOfWork.Repository<SystemManagement.Domain.Entities.System>().WithSpecAsync(new SystemByIdSpec(command.SystemId));

                // The spec leaves out the permission's own id, so a duplicate name blocks creation
                // and renaming alike.
                if (existingpermission != null)
                {
                    // The name clash is tested first, so a request with a duplicate name and an
                    // unknown system reports only the duplicate name.
                    return await Result.FailAsync("Permission with name already exists!");
                }
                else if (system == null)
                {
                    return await Result.FailAsync("System is invalid");
                }
                else
                {
                    // Any non-zero id, including a negative one, takes the update path and fails
                    // there if no row has that id.
                    if (command.PermissionId == 0)
                    {
                        // One timestamp feeds both fields, so a new row starts with equal
                        // CreatedDate and ModifiedDate.
                        var date = DateTime.UtcNow;
                        var newPermission = new SystemPermission
                        {
                            FkSystemPermissionSystemId = command.SystemId,
                            CreatedDate = date,
                            PermissionName = command.Name,
                            ModifiedDate = date,
                            TrackingId = command.TrackingId
                        };

                        await _unitOfWork.Repository<SystemPermission>().AddAsync(newPermission);
                        await _unitOfWork.Commit(cancellationToken);
                    }
                    else
                    {

                        // Read Operation
                        existingpermission = await _unitOfWork.Repository<SystemPermission>().WithSpecAsync(new PermissionByIdSpec(command.PermissionId));

                        if (existingpermission == null)
                        {
                            return Result.Fail("Permission not found");
                        }

                        // Only the name, modified date and tracking id change: the command's
                        // SystemId is not applied on update and CreatedDate keeps its value. No
                        // separate repository update call is made before Commit.
                        existingpermission.PermissionName = command.Name;
                        existingpermission.ModifiedDate = DateTime.UtcNow;
                        existingpermission.TrackingId = command.TrackingId;

                        await _unitOfWork.Commit(cancellationToken);
                    }
                }

                return await Result.SuccessAsync();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to add/update permission");
                // The exception text is not returned to the caller, so details are only available
                // in the log.
                return Result.Fail("An error has occured updating permission");
            }
        }
    }
}
