/*
 * Narrows public accounts to the account whose account id equals the given id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUser
{
    public class ExternalUserByIdSpec : Specification<PublicAccount>
    {
        public ExternalUserByIdSpec(int id)
        {
            Query.Where(f => f.PublicAccountId == id);
        }
    }
}
