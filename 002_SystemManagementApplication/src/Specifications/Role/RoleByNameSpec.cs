/*
 * Selects roles by exact name across all systems, or, through the three-argument form, roles in
 * one system that share the name but carry another id.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Role
{
    public class RoleByNameSpec : Specification<Domain.Entities.SystemRole>
    {
        public RoleByNameSpec(string name)
        {
            Query.Where(f => f.RoleName == name);
        }

        /// <summary>
        /// A non-empty result here means a different role in that system already carries this name.
        /// </summary>
        public RoleByNameSpec(string name, int id, int systemId)
        {
            Query.Where(f => f.RoleName == name && f.SystemRoleId != id && f.FkSystemRoleSystemId == systemId);
        }
    }
}
