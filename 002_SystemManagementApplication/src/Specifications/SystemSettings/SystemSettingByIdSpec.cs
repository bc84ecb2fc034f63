/*
 * Selects the system setting whose SystemSettingId equals the given id, without loading related
 * data.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.SystemSettings
{
    public class SystemSettingByIdSpec : Specification<SystemSetting>
    {
        public SystemSettingByIdSpec(int id)
        {
            Query.Where(f => f.SystemSettingId == id);
        }
    }
}
