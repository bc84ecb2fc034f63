/*
 * Selects every menu item that belongs to the given system id, unordered and without loading
 * related entities.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.MenuItems
{
    public class MenuItemsBySystemIdSpec : Specification<SystemMenuItem>
    {
        public MenuItemsBySystemIdSpec(int systemId)
        {
            Query.Where(f => f.FkSystemMenuItemSystemId == systemId);
        }
    }
}
