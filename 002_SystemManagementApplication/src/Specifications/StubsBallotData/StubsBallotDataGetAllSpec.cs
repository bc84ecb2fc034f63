/*
 * Selects stub ballot data rows whose primary key is greater than zero, which returns every row
 * with a positive id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsBallotData
{
    public class StubsBallotDataGetAllSpec : Specification<StubNorbeNorBallotData>
    {
        public StubsBallotDataGetAllSpec()
        {
            Query.Where(f => f.StubNorbeNorBallotDataId > 0);
        }
    }
}
