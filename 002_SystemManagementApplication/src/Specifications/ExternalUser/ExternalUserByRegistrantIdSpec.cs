/*
 * Builds a query specification that selects only the PublicAccount records linked to one
 * registrant id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUser
{
    public class ExternalUserByRegistrantIdSpec : Specification<PublicAccount>
    {
        public ExternalUserByRegistrantIdSpec(int registrantId)
        {
            // Filters by exact foreign-key equality and adds no ordering.
            Query.Where(f => f.FkPublicAccountRegistrantId == registrantId);
        }
    }
}
