/*
 * Selects menu items whose parent id equals parentId; passing null asks for items that have no
 * parent.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.MenuItems
{
    public class MenuByParentIdSpec : Specification<Domain.Entities.SystemMenuItem>
    {
        public MenuByParentIdSpec(int? parentId)
        {
            Query.Where(f => f.FkSystemMenuItemSystemMenuItemIdParent == parentId);
        }
    }
}
