/*
 * Creates a menu item when the command's Id is 0, and otherwise updates the existing item with
 * that id. Before touching the item, the handler checks each referenced record: the system, the
 * parent item if one is given, and the permission when a URL path is set. Only after all checks
 * pass does it copy the command fields onto the item, add the item if it is new, and commit once.
 * A failed check therefore saves nothing.
 */
using Microsoft.Extensions.Logging;
using SystemManagement.Application.Interfaces;
using SystemManagement.Application.Specifications.MenuItems;
using SystemManagement.Application.Specifications.Permission;
using SystemManagement.Application.Specifications.System;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;
using SystemManagement.Shared.Wrapper;
using System.Threading;
using System.Threading.Tasks;

namespace SystemManagement.Application.Features.MenuItems.Commands;

public class AddUpdateMenuItemCommand : IRequest<IResult>
{
    public AddUpdateMenuItemCommand(int id, int systemId, string internalName, string externalName, int? parentMenuId,
        int? permissionId, string urlPath, string icon, string toolTip, int? trackingId)
    {
        Id = id;
        SystemId = systemId;
        InternalName = internalName;
        ExternalName = externalName;
        ParentMenuId = parentMenuId;
        PermissionId = permissionId;
        UrlPath = urlPath;
        Icon = icon;
        ToolTip = toolTip;
        TrackingId = trackingId;
    }
    public int Id { get; set; }
    public int SystemId { get; set; }
    public string InternalName { get; set; }
    public string ExternalName { get; set; }
    public int? ParentMenuId { get; set; }
    public int? PermissionId { get; set; }
    public string UrlPath { get; set; }
    public string Icon { get; set; }
    public string ToolTip { get; set; }
    public int? TrackingId { get; set; }
}

internal class AddUpdateMenuItemCommandHandler : IRequestHandler<AddUpdateMenuItemCommand, IResult>
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ILogger<AddUpdateMenuItemCommand> _logger;

    public AddUpdateMenuItemCommandHandler(IUnitOfWork unitOfWork,
        ILogger<AddUpdateMenuItemCommand> logger)
    {
        _unitOfWork = unitOfWork;
        _logger = logger;
    }

    public async Task<IResult> Handle(AddUpdateMenuItemCommand command, CancellationToken cancellationToken)
    {
        try
        {
            var system = await _unitOfWork.Repository<Domain.Entities.System>()
                .WithSpecAsync(new SystemByIdSpec(command.SystemId));

            if (system == null)
            {
                return await Result.FailAsync("Unable to find the system.");
            }

            // A null ParentMenuId skips this check and is stored as null.
            if (command.ParentMenuId != null)
            {
                var parentMenuItem = await _unitOfWork.Repository<Domain.Entities.SystemMenuItem>()
                .WithSpecAsync(new MenuItemByIdSpec((int)command.ParentMenuId));

                if (parentMenuItem == null)
                {
                    return await Result.FailAsync("Unable to find the parent menu item.");
                }
            }

            // A permission is required only for items with a URL path. A null PermissionId is
            // looked up as id 0 through GetValueOrDefault.
            if (!string.IsNullOrEmpty(command.UrlPath))
            {
                var permission = await _unitOfWork.Repository<Domain.Entities.SystemPermission>()
                .WithSpecAsync(new PermissionByIdSpec(command.PermissionId.GetValueOrDefault()));

                if (permission == null)
                {
                    return await Result.FailAsync("Unable to find the permission.");
                }
            }
            else
            {
                // Without a URL path, both the path and the permission are cleared, so an
                // empty-string path is stored as null and any permission sent with it is dropped.
                command.UrlPath = null;
                command.PermissionId = null;
            }

            var menuItem = new SystemMenuItem();

            // For an update, the loaded item is edited in place and saved by the Commit below
            // without AddAsync. For a create, the new SystemMenuItem above is used.
            if (command.Id != 0)
            {
                menuItem = await _unitOfWork.Repository<Domain.Entities.SystemMenuItem>()
                .WithSpecAsync(new MenuItemByIdSpec(command.Id));

                if (menuItem == null)
                {
                    return await Result.FailAsync("Unable to find the menu item");
                }
            }

            // On update, every field is overwritten from the command, including SystemId, so any
            // field left empty in the command is cleared on the stored item.
            menuItem.FkSystemMenuItemSystemId = command.SystemId;
            menuItem.InternalDisplayName = command.InternalName;
            menuItem.ExternalDisplayName = command.ExternalName;
            menuItem.FkSystemMenuItemSystemMenuItemIdParent = command.ParentMenuId;
            menuItem.FkSystemMenuItemSystemPermissionId = command.PermissionId;
            menuItem.UrlPathLocation = command.UrlPath;
            menuItem.Icon = command.Icon;
            menuItem.Tooltip = command.ToolTip;
            menuItem.TrackingId = command.TrackingId;

            if (command.Id == 0)
            {
                await _unitOfWork.Repository<Domain.Entities.SystemMenuItem>().AddAsync(menuItem);
            }

            await _unitOfWork.Commit(cancellationToken);

            return await Result.SuccessAsync();
        }
        catch (Exception e)
        {
            // Exceptions, including ones raised by Commit, are logged and reported as a failed
            // result.
            _logger.LogError(e, "Failed to add/update menu item");
            return Result.Fail($"An error has occured updating menu item");
        }
    }
}
