/*
 * Selects the stub registrant whose own StubNorbeNorRegistrantId equals the given id, without
 * loading related data.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.StubsRegistrants
{
    public class StubsRegistrantsByIdSpec : Specification<StubNorbeNorRegistrant>
    {
        public StubsRegistrantsByIdSpec(int id)
        {
            Query.Where(f => f.StubNorbeNorRegistrantId == id);
        }
    }
}
