/*
 * Selects system roles whose id appears in the given list of nullable ids; an empty list matches
 * no roles.
 */
using System.Collections.Generic;
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.SystemRoles
{
    public class SystemRolesByRoleIdsSpec : Specification<SystemRole>
    {
        public SystemRolesByRoleIdsSpec(List<int?> roleIds)
        {
            Query.Where(f => roleIds.Contains(f.SystemRoleId));
        }
    }
}
