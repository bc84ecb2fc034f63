/*
 * Narrows internal account role links to those whose internal account foreign key matches id,
 * giving one user's roles.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.InternalAccountRoles
{
    public class InternalAccountRoleByUserIdSpec : Specification<InternalAccountRole>
    {
        public InternalAccountRoleByUserIdSpec(int id)
        {
            Query.Where(f => f.FkInternalAccountRoleInternalAccountId == id);
        }
    }
}
