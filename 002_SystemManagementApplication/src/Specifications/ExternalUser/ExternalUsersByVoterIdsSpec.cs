/*
 * Narrows public accounts to those whose registrant key appears in the voterIds array; an empty
 * array matches no account.
 */
using System.Linq;
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUser
{
    public class ExternalUsersByVoterIdsSpec : Specification<PublicAccount>
    {
        public ExternalUsersByVoterIdsSpec(int[] voterIds)
        {
            Query.Where(f => voterIds.Contains(f.FkPublicAccountRegistrantId));
        }
    }
}
