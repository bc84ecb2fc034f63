/*
 * Selects stub registrants by the registrant id held in their FkStubNorbeNorBallotDataRegistrantId
 * column, rather than by their own primary key.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsRegistrants
{
    public class StubRegistrantByRegistrantIdSpec : Specification<StubNorbeNorRegistrant>
    {
        public StubRegistrantByRegistrantIdSpec(int registrantId)
        {
            Query.Where(f => f.FkStubNorbeNorBallotDataRegistrantId == registrantId);
        }
    }
}
