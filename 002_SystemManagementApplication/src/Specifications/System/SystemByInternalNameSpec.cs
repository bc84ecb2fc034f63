/*
 * Finds systems by internal name with both sides lowercased, and loads their settings; spaces are
 * not trimmed, so ' abc' does not match 'abc'.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.System
{
    public class SystemByInternalNameSpec : Specification<Domain.Entities.System>
    {
        public SystemByInternalNameSpec(string internalName)
        {
            Query.Where(f => f.InternalName.ToLower() == internalName.ToLower())
                .Include(f => f.SystemSetting);
        }
    }
}
