/*
 * Selects all permissions belonging to the given system id, unordered and without loading related
 * data.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Permission
{
    public class PermissionsBySystemSpec : Specification<SystemManagement.Domain.Entities.SystemPermission>
    {
        public PermissionsBySystemSpec(int systemId)
        {
            Query.Where(f => f.FkSystemPermissionSystemId == systemId);
        }
    }
}
