/*
 * Narrows internal account system settings to those whose system foreign key equals systemId,
 * listing one system's internal settings.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.InternalSettings
{
    public class InternalSettingsBySystemIdSpec : Specification<InternalAccountSystemSetting>
    {
        public InternalSettingsBySystemIdSpec(int systemId)
        {
            Query.Where(f => f.FkInternalAccountSystemSettingSystemId == systemId);
        }
    }
}
