/*
 * Specification that narrows public account system settings to the one whose setting id matches
 * the given id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalSettings
{
    public class ExternalSettingByIdSpec : Specification<PublicAccountSystemSetting>
    {
        public ExternalSettingByIdSpec(int id)
        {
            Query.Where(f => f.PublicAccountSystemSettingId == id);
        }
    }
}
