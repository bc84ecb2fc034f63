/*
 * Narrows public accounts to those whose login equals the given login string, as a lookup by
 * login.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUser
{
    public class ExternalUserByLoginSpec : Specification<PublicAccount>
    {
        public ExternalUserByLoginSpec(string login)
        {
            Query.Where(f => f.Login == login);
        }
    }
}
