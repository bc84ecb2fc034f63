/*
 * Finds organizations by external name, uppercasing both sides before comparing, so 'abc' and
 * 'ABC' match each other.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Organizations
{
    public class GetOrganizationByExternalNameSpec : Specification<Domain.Entities.AccountOrg>
    {
        public GetOrganizationByExternalNameSpec(string externalName)
        {
            Query.Where(f => f.ExternalName.ToUpper() == externalName.ToUpper());
        }
    }
}
