/*
 * Selects stub ballot data rows whose stub election foreign key equals the given id, rather than
 * matching the ballot row's own id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsBallotData
{
    public class StubsBallotDataByElectionIdSpec : Specification<StubNorbeNorBallotData>
    {
        public StubsBallotDataByElectionIdSpec(int id)
        {
            Query.Where(f => f.FkStubNorbeNorBallotDataStubNorbeNorElectionId == id);
        }
    }
}
