/*
 * Selects every role without filtering, ordered alphabetically by role name.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Role
{
    public class RolesAllSpec : Specification<Domain.Entities.SystemRole>
    {
        public RolesAllSpec()
        {
            Query.OrderBy(f => f.RoleName);
        }
    }
}
