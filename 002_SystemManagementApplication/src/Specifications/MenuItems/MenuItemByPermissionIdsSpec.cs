/*
 * Selects menu items whose permission id appears in the list; an item with no permission counts as
 * 0, so it matches only if 0 is listed.
 */
using System.Collections.Generic;
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.MenuItems
{
    public class MenuItemByPermissionIdsSpec : Specification<SystemMenuItem>
    {
        public MenuItemByPermissionIdsSpec(List<int> permissionIds)
        {
            Query.Where(f => permissionIds.Contains(f.FkSystemMenuItemSystemPermissionId ?? 0));
        }
    }
}
