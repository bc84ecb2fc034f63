/*
 * Selects every permission without any filter, ordered alphabetically by permission name.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Permission
{
    public class PermissionAllSpec : Specification<SystemManagement.Domain.Entities.SystemPermission>
    {
        public PermissionAllSpec()
        {
            Query.OrderBy(f => f.PermissionName);
        }
    }
}
