/*
 * Selects the stub ballot data row whose own primary key, StubNorbeNorBallotDataId, equals the
 * given id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsBallotData
{
    public class StubsBallotDataByIdSpec : Specification<StubNorbeNorBallotData>
    {
        public StubsBallotDataByIdSpec(int id)
        {
            Query.Where(f => f.StubNorbeNorBallotDataId == id);
        }
    }
}
