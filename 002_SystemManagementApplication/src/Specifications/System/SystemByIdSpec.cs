/*
 * Selects the system with the given id and loads its SystemSetting navigation in the same query.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.System
{
    public class SystemByIdSpec : Specification<Domain.Entities.System>
    {
        public SystemByIdSpec(int id)
        {
            Query.Where(f => f.SystemId == id)
                .Include(f => f.SystemSetting);
        }
    }
}
