/*
 * Creates or updates a role within a system through MediatR. The command carries the role's
 * fields, and its handler first checks that the system exists. A RoleId of zero means create: a
 * name match from RoleByNameSpec blocks it, and otherwise a new SystemRole is inserted. Any other
 * RoleId means update: the role is loaded by id and edited. On success the handler returns the
 * role's id, and any exception is logged and returned as a failure result.
 */
using System.Collections.Generic;
using MediatR;
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Specifications.Role;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Interfaces;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Application.Features.Role.Commands;

public class AddUpdateRoleCommand : IRequest<IResult>
{
    public int RoleId { get; set; }
    public string Name { get; set; }
    public bool IsDefault { get; set; }
    public bool IsActive { get; set; }
    public int SystemId { get; set; }
    public HashSet<int> Permissions { get; set; } = new();
    public int TrackingId { get; set; }


    /// <summary>
    /// The constructor does not set Permissions, so it stays the empty set from its initializer.
    /// </summary>
    public AddUpdateRoleCommand(int roleId, string name, bool isDefault, bool isActive, int systemId, int trackingId)
    {
        RoleId = roleId;
        Name = name;
        IsDefault = isDefault;
        IsActive = isActive;
        SystemId = systemId;
        TrackingId = trackingId;
    }

}

internal class AddUpdateRoleCommandHandler : IRequestHandler<AddUpdateRoleCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<AddUpdateRoleCommand> _logger;
    private readonly ICurrentUserService _currentUserService;

    public AddUpdateRoleCommandHandler(IUnitOfWork unitOfWork, ILogger<AddUpdateRoleCommand> logger, ICurrentUserService currentUserService)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
        _currentUserService = currentUserService;
    }

    public async Task<IResult> Handle(AddUpdateRoleCommand command, CancellationToken cancellationToken)
    {
        try
        {
            // The name lookup runs before the system check on both paths. Its result only counts
            // on the create path, because the update path reloads the role by id.
            var existingRole = await _unitOfWork.Repository<SystemRole>().WithSpecAsync(new RoleByNameSpec(command.Name, command.RoleId, command.SystemId));
            var system = await _unitOfWork.Repository<Domain.Entities.System>().WithSpecAsync(new SystemByIdSpec(command.SystemId));
            if (system == null)
                return await Result.FailAsync("System is invalid");
            // A name match stops only creation. When RoleId is non-zero, a match here is ignored
            // and the update goes ahead.
            if (existingRole != null && command.RoleId == 0)
            {
                return await Result.FailAsync("Role with name already exists!");
            }

            if (command.RoleId == 0)
            {
                // One timestamp is taken so that CreatedDate and ModifiedDate on a new role are
                // the same instant.
                DateTime currentDate = DateTime.UtcNow;
                var item = new SystemRole
                {
                    FkSystemRoleSystemId = command.SystemId,
                    CreatedDate = currentDate,
                    RoleName = command.Name,
                    IsDefaultRole = command.IsDefault,
                    IsRoleStatus = command.IsActive,
                    CreatedBy = _currentUserService.UserId,
                    ModifiedDate = currentDate,
                    TrackingId = command.TrackingId
                };
                await _unitOfWork.Repository<SystemRole>().AddAsync(item);
                await _unitOfWork.Commit(cancellationToken);
                // The id is read after Commit, so an id assigned during the save is the one
                // returned.
                command.RoleId = item.SystemRoleId;
            }

            else
            {
                // This reload replaces whatever the name lookup found, so the update always edits
                // the role with the given id.
                existingRole = await _unitOfWork.Repository<SystemRole>().WithSpecAsync(new RoleByIdSpec(command.RoleId));
                if (existingRole == null)
                {
                    return Result.Fail("Role not found");
                }
                // Only the name, the active flag and the tracking id are changed. IsDefault and
                // SystemId from the command are not applied on update.
                existingRole.RoleName = command.Name;
                existingRole.IsRoleStatus = command.IsActive;
                existingRole.TrackingId = command.TrackingId;
                await _unitOfWork.Commit(cancellationToken);

            }
            // The role's id goes back with the result, so a new role can be opened for its permissions.
            return await Result<int>.SuccessAsync(command.RoleId);

        }
        catch (Exception ex)
        {
            // The exception is logged in full, but the caller gets only a generic message.
            _logger.LogError(ex, "Failed to add/update role");
            return Result.Fail("An error has occured updating role");
        }
    }
}
