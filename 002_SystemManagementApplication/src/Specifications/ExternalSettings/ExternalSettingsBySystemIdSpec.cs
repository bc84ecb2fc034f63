/*
 * Narrows public account system settings to those whose system foreign key matches systemId,
 * giving every setting of one system.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalSettings
{
    public class ExternalSettingsBySystemIdSpec : Specification<PublicAccountSystemSetting>
    {
        public ExternalSettingsBySystemIdSpec(int systemId)
        {
            Query.Where(f => f.FkPublicAccountSystemSettingSystemId == systemId);
        }
    }
}
