/*
 * Selects the role-permission link whose own SystemRolePermissionId equals the given id.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.RolePermission
{
    public class RolePermissionsByIdSpec : Specification<Domain.Entities.SystemRolePermission>
    {
        public RolePermissionsByIdSpec(int id)
        {
            Query.Where(f => f.SystemRolePermissionId == id);
        }
    }
}
