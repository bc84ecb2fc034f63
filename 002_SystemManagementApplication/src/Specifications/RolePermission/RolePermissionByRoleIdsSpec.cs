/*
 * Selects role-permission links whose role id appears in the given list of nullable ids; an empty
 * list matches no links.
 */
using System.Collections.Generic;
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.RolePermission
{
    public class RolePermissionByRoleIdsSpec : Specification<SystemRolePermission>
    {
        public RolePermissionByRoleIdsSpec(List<int?> roleIds)
        {
            Query.Where(f => roleIds.Contains(f.FkSystemRolePermissionSystemRoleId));
        }
    }
}
