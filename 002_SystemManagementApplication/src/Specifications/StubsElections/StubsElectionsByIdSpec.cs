/*
 * Selects the stub election whose own StubNorbeNorElectionId equals the given id, without loading
 * related data.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsElections
{
    public class StubsElectionsByIdSpec : Specification<StubNorbeNorElection>
    {
        public StubsElectionsByIdSpec(int id)
        {
            Query.Where(f => f.StubNorbeNorElectionId == id);
        }
    }
}
