/*
 * Selects every stub ballot data row tied to the given registrant id, across all stub elections.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsBallotData
{
    public class StubsBallotDataByRegistrantIdSpec : Specification<StubNorbeNorBallotData>
    {
        public StubsBallotDataByRegistrantIdSpec(int id)
        {
            Query.Where(f => f.FkStubNorbeNorBallotDataRegistrantId == id);
        }
    }
}
