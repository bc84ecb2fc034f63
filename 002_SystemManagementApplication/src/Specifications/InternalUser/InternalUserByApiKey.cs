/*
 * Selects internal accounts whose ApiKey equals the given key exactly; the specification sets no
 * limit on how many rows match.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.InternalUser
{
    public class InternalUserByApiKey : Specification<InternalAccount>
    {
        public InternalUserByApiKey(string apiKey)
        {
            Query.Where(f => f.ApiKey == apiKey);
        }
    }
}
