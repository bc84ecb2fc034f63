/*
 * Finds permissions in one system that share the given name but have a different id, so a
 * non-empty result means another permission there already uses the name.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Permission
{
    public class PermissionByNameSpec : Specification<SystemManagement.Domain.Entities.SystemPermission>
    {
        public PermissionByNameSpec(string name, int permissionId, int systemId)
        {
            Query.Where(f => f.PermissionName == name
                                && f.SystemPermissionId != permissionId
                                && f.FkSystemPermissionSystemId == systemId);
        }
    }
}
