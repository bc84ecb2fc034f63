/*
 * Selects the internal account with the given id, and loads its role assignments only when
 * includeRoles is true; by default the roles stay unloaded.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.InternalUser
{
    public class InternalUserByIdSpec : Specification<InternalAccount>
    {
        public InternalUserByIdSpec(int id, bool includeRoles = false)
        {
            Query.Where(f => f.InternalAccountId == id);

            if (includeRoles)
            {
                Query.Include(f => f.InternalAccountRoles);
            }
        }
    }
}
