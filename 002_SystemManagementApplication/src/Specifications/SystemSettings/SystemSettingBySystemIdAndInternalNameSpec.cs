/*
 * Finds one system's setting by internal name, lowercasing and trimming both sides, so ' Theme '
 * matches 'theme', but only within the given system id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.SystemSettings;

public class SystemSettingBySystemIdAndInternalNameSpec : Specification<SystemSetting>
{
    public SystemSettingBySystemIdAndInternalNameSpec(int systemId, string internalName)
    {
        Query.Where(f => f.FkSystemSettingSystemId == systemId
                         && f.InternalName.ToLower().Trim() == internalName.ToLower().Trim());
    }
}
