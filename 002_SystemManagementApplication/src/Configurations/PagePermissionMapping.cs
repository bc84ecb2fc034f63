/*
 * Configuration shape for a list of page entries, each tying a page name to a permission prefix
 * and a system id; the list and strings start empty rather than null.
 */
using System.Collections.Generic;

namespace SystemManagement.Application.Configurations
{
    public class PagePermissionMapping
    {
        public List<PagePermissionMap> PagePermissions { get; set; } = new List<PagePermissionMap>();

        public class PagePermissionMap
        {
            public string PageName { get; set; } = string.Empty;
            public string PermissionPrefix { get; set; } = string.Empty;
            public int SystemId { get; set; }
        }        
    }
}
