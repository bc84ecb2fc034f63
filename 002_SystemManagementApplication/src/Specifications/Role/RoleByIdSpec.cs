/*
 * Selects the role whose SystemRoleId equals the given id, without loading related data.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Role
{
    public class RoleByIdSpec : Specification<Domain.Entities.SystemRole>
    {
        public RoleByIdSpec(int id)
        {
            Query.Where(f => f.SystemRoleId == id);
        }
    }
}
