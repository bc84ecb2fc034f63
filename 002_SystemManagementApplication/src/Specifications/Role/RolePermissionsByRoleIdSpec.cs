using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.Role
{
    public class RolePermissionsBySystemSpec : Specification<SystemRolePermission>
    {
        /// <summary>
        /// Despite the name, this filters by role id rather than by system.
        /// </summary>
        public RolePermissionsBySystemSpec(int roleId)
        {
            Query.Where(f => f.FkSystemRolePermissionSystemRoleId == roleId);
        }
    }
}
