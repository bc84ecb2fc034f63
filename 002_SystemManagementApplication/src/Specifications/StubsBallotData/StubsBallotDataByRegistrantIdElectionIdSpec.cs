/*
 * Selects stub ballot data for one registrant in one stub election; both foreign keys must match,
 * so that registrant's rows from other elections are excluded.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsBallotData
{
    public class StubsBallotDataByRegistrantIdElectionIdSpec : Specification<StubNorbeNorBallotData>
    {
        public StubsBallotDataByRegistrantIdElectionIdSpec(int registrantId, int electionId)
        {
            Query.Where(f => f.FkStubNorbeNorBallotDataRegistrantId == registrantId
                             && f.FkStubNorbeNorBallotDataStubNorbeNorElectionId == electionId);
        }
    }
}
