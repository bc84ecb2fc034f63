/*
 * Selects the SystemRolePermission rows whose role foreign key equals roleId, with no includes,
 * ordering or paging.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.Role
{
    public class RolePermissionsByRoleIdSpec : Specification<SystemRolePermission>
    {
        public RolePermissionsByRoleIdSpec(int roleId)
        {
            Query.Where(f => f.FkSystemRolePermissionSystemRoleId == roleId);
        }
    }
}
