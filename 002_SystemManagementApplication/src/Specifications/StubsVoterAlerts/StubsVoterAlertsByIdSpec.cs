/*
 * Selects the stub voter alert whose own primary key equals the given id, without loading its
 * registrant or county.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsVoterAlerts
{
    public class StubsVoterAlertsByIdSpec : Specification<StubNorbeNorVoterAlert>
    {
        public StubsVoterAlertsByIdSpec(int id)
        {
            Query.Where(f => f.StubNorbeNorVoterAlertId == id);
        }
    }
}
