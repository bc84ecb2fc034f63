/*
 * Builds an Ardalis specification that selects internal accounts whose Login exactly equals the
 * given value, without loading related data.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.Internal
{
    public class InternalUserByLoginSpec : Specification<InternalAccount>
    {
        public InternalUserByLoginSpec(string login)
        {
            Query.Where(f => f.Login == login);
        }
    }
}
