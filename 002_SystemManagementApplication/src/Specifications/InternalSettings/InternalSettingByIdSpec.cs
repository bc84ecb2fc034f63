/*
 * Narrows internal account system settings to the one whose setting id equals the given id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.InternalSettings
{
    public class InternalSettingByIdSpec : Specification<InternalAccountSystemSetting>
    {
        public InternalSettingByIdSpec(int id)
        {
            Query.Where(f => f.InternalAccountSystemSettingId == id);
        }
    }
}
