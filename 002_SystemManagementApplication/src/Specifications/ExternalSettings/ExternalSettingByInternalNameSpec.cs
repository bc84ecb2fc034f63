/*
 * Narrows public account system settings to those whose internal name equals the given string,
 * used as a lookup by name.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalSettings
{
    public class ExternalSettingByInternalNameSpec : Specification<PublicAccountSystemSetting>
    {
        public ExternalSettingByInternalNameSpec(string internalName)
        {
            Query.Where(f => f.InternalName == internalName);
        }
    }
}
