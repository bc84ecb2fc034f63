/*
 * Selects a system's permissions whose names start with the prefix, with both sides lowercased and
 * trimmed, so prefix ' Rep' matches 'report.view'.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Permission
{
    public class PermissionsBySystemIdAndPrefixSpec : Specification<SystemManagement.Domain.Entities.SystemPermission>
    {
        public PermissionsBySystemIdAndPrefixSpec(int systemId, string prefix)
        {
            Query.Where(f => f.FkSystemPermissionSystemId == systemId
                                && f.PermissionName.ToLower().Trim().StartsWith(prefix.ToLower().Trim()));
        }
    }
}
