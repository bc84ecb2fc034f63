/*
 * Selects organizations flagged as counties; a null IsCounty is read as false, so only rows
 * explicitly set to true match.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.Organizations
{
    public class GetAllCountyOrganizationsWithIsCountyFlagSpec : Specification<AccountOrg>
    {
        public GetAllCountyOrganizationsWithIsCountyFlagSpec()
        {
            Query.Where(f => f.IsCounty ?? false);
        }
    }
}
