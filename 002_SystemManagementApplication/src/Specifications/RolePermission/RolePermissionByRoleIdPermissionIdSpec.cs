/*
 * Selects the link between one role and one permission by matching both foreign keys; an empty
 * result means that permission is not assigned to that role.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.RolePermission
{
    public class RolePermissionByRoleIdPermissionIdSpec : Specification<SystemRolePermission>
    {
        public RolePermissionByRoleIdPermissionIdSpec(int roleId, int permissionId)
        {
            Query.Where(f => f.FkSystemRolePermissionSystemRoleId == roleId
                             && f.FkSystemRolePermissionSystemPermissionId == permissionId);
        }
    }
}
