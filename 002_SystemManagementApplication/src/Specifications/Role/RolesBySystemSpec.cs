/*
 * Selects all roles belonging to the given system id, unordered and without related data.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Role
{
    public class RolesBySystemSpec : Specification<Domain.Entities.SystemRole>
    {
        public RolesBySystemSpec(int systemId)
        {
            Query.Where(f => f.FkSystemRoleSystemId == systemId);
        }
    }
}
