/*
 * Selects permissions whose id is in the given list and that belong to the given system; listed
 * ids from other systems are left out.
 */
using System.Collections.Generic;
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Permission
{
    public class PermissionsByIdsSystemIdSpec : Specification<SystemManagement.Domain.Entities.SystemPermission>
    {
        public PermissionsByIdsSystemIdSpec(List<int> permissionIds, int systemId)
        {
            Query.Where(f => (permissionIds.Contains(f.SystemPermissionId) && f.FkSystemPermissionSystemId == systemId));
        }
    }
}
