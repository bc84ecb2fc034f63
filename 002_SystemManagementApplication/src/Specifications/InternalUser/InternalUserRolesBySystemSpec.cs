/*
 * Selects one user's role assignments whose role belongs to the given system, reaching the system
 * through each assignment's role navigation, sorted by role name.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.InternalUser
{
    public class InternalUserRolesBySystemSpec : Specification<InternalAccountRole>
    {
        public InternalUserRolesBySystemSpec(int userId, int systemId)
        {
            Query.Where(f => f.FkInternalAccountRoleInternalAccountId == userId && f.FkInternalAccountRoleSystemRole.FkSystemRoleSystemId == systemId)
                .OrderBy(f => f.FkInternalAccountRoleSystemRole.RoleName);
        }
    }
}
