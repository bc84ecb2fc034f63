/*
 * Selects every setting belonging to the given system id, unordered and without loading related
 * data.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.SystemSettings
{
    public class SystemSettingsBySystemIdSpec : Specification<SystemSetting>
    {
        public SystemSettingsBySystemIdSpec(int systemId)
        {
            Query.Where(f => f.FkSystemSettingSystemId == systemId);
        }
    }
}
