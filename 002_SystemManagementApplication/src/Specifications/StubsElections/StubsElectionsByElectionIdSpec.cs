/*
 * Selects stub elections by the election id they reference through their foreign key, rather than
 * by their own primary key.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsElections
{
    public class StubsElectionsByElectionIdSpec : Specification<StubNorbeNorElection>
    {
        public StubsElectionsByElectionIdSpec(int electionId)
        {
            Query.Where(f => f.FkStubNorbeNorElectionElectionId == electionId);
        }
    }
}
