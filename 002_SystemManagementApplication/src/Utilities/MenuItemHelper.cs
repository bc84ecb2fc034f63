/*
 * Turns a flat list of menu item entities into a name-sorted tree of response objects.
 * GetMenuItems runs four steps in order. It fetches parents that are missing from the list,
 * converts the items to responses while dropping repeated display names, attaches each item's
 * children by ParentId, and then keeps only the items that have no parent. Children are attached
 * as shared object references, so deeper nesting appears without a separate recursive pass.
 */
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Application.Specifications.MenuItems;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;

namespace SystemManagement.Application.Utilities
{
    public class MenuItemHelper
    {
        private readonly IUnitOfWork _unitOfWork;

        public MenuItemHelper(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }



        public async Task<List<GetMenuItemResponse>> GetMenuItems(List<SystemMenuItem> menuItems)
        {
            // Parents must be added first. Otherwise a child whose parent was not passed in has no
            // node to hang under, and because it has a ParentId it is also left out of the top
            // level.
            menuItems = await AddParentItems(menuItems);
            List<GetMenuItemResponse> distinctItems = GetDistintMenuItems(menuItems);
            distinctItems = LoadChildrenItems(distinctItems);
            distinctItems = GetTopLevelItems(distinctItems);

            return distinctItems;
        }

        private List<GetMenuItemResponse> GetTopLevelItems(List<GetMenuItemResponse> items)
        {
            List<GetMenuItemResponse> topLevelItems = new();

            foreach (var item in items)
            {
                if (!item.ParentId.HasValue)
                {
                    topLevelItems.Add(item);
                }
            }
            return topLevelItems.OrderBy(o => o.Name).ToList();
        }

        /// <summary>
        /// Each item gets every item whose ParentId equals its Id, sorted by name. The same
        /// instances are reused, so a child's own Children list is filled too and the top-level
        /// items end up holding the full tree.
        /// </summary>
        private List<GetMenuItemResponse> LoadChildrenItems(List<GetMenuItemResponse> items)
        {
            List<GetMenuItemResponse> results = new List<GetMenuItemResponse>();
            foreach (var item in items)
            {
                var children = items.Where(i => i.ParentId == item.Id).OrderBy(i => i.Name).ToList();
                item.Children = children;
                results.Add(item);
            }
            return results;
        }

        private List<GetMenuItemResponse> GetDistintMenuItems(List<SystemMenuItem> menuItems)
        {
            List<GetMenuItemResponse> responses = new List<GetMenuItemResponse>();

            foreach (var item in menuItems)
            {
                // Deduplication is by ExternalDisplayName only. The first item with a given name
                // wins, and a later item with the same name but another id is dropped, so children
                // pointing at that dropped id find no parent.
                if (!responses.Any(i => i.Name == item.ExternalDisplayName))
                {
                    responses.Add(new GetMenuItemResponse
                    {
                        Id = item.SystemMenuItemId,
                        SystemId = item.FkSystemMenuItemSystemId,
                        Name = item.ExternalDisplayName,
                        ParentId = item.FkSystemMenuItemSystemMenuItemIdParent,
                        UrlPathLocation = item.UrlPathLocation,
                        Icon = item.Icon ?? string.Empty,
                        ToolTip = item.Tooltip ?? item.ExternalDisplayName,
                        Children = new List<GetMenuItemResponse>(),
                    });
                }
            }
            return responses;
        }

        private async Task<List<SystemMenuItem>> AddParentItems(List<SystemMenuItem> menuItems)
        {
            List<int> menuIds = menuItems.Select(mi => mi.SystemMenuItemId).ToList();
            // Collects each parent id that is set but not already in the list, once. The ?? 0 only
            // satisfies the nullable type, since HasValue has already been checked.
            var parentIds = menuItems.Where(mi => mi.FkSystemMenuItemSystemMenuItemIdParent.HasValue && !menuIds.Contains(mi.FkSystemMenuItemSystemMenuItemIdParent ?? 0)).Select(mi => mi.FkSystemMenuItemSystemMenuItemIdParent).Distinct().ToList();
            foreach (var parentId in parentIds)
            {
                var parent = await _unitOfWork.Repository<SystemMenuItem>().WithSpecAsync(new MenuItemByIdSpec(parentId ?? 0));
                if (parent != null)
                {
                    // Parents are appended to the caller's own list. A fetched parent's parent is
                    // not looked up. For example, if only item 5 with parent 2 is passed, item 2
                    // is fetched, but if item 2 has parent 1, item 1 is not fetched.
                    menuItems.Add(parent);
                }
            }
            return menuItems;
        }

    }
}
