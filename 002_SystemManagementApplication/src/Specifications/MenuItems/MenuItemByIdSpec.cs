/*
 * Selects the menu item whose SystemMenuItemId equals the given id, without loading related data.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.MenuItems
{
    public class MenuItemByIdSpec : Specification<Domain.Entities.SystemMenuItem>
    {
        public MenuItemByIdSpec(int id)
        {
            Query.Where(f => f.SystemMenuItemId == id);
        }
    }
}
