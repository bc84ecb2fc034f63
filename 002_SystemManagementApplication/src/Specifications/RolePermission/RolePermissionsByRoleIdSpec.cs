/*
 * Selects every role-permission link whose role foreign key equals roleId, without loading roles
 * or permissions.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.RolePermission
{
    public class RolePermissionsByRoleIdSpec : Specification<Domain.Entities.SystemRolePermission>
    {
        public RolePermissionsByRoleIdSpec(int roleId)
        {
            Query.Where(f => f.FkSystemRolePermissionSystemRoleId == roleId);
        }
    }
}
