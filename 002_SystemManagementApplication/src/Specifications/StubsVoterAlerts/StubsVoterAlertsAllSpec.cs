/*
 * Selects every stub voter alert with no filter, loading each alert's registrant and county
 * organization in the same query.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsVoterAlerts
{
    public class StubsVoterAlertsAllSpec : Specification<StubNorbeNorVoterAlert>
    {
        public StubsVoterAlertsAllSpec()
        {
            Query.Include(x => x.FkStubNorbeNorRegistrantRegistrant)
                .Include(x => x.FkAccountOrgCounty);
        }
    }
}
