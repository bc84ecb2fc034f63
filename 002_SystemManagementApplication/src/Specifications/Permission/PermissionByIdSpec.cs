/*
 * Selects the permission whose SystemPermissionId equals the given id, without loading related
 * data.
 */
using Ardalis.Specification;

namespace SystemManagement.Application.Specifications.Permission
{
    public class PermissionByIdSpec : Specification<SystemManagement.Domain.Entities.SystemPermission>
    {
        public PermissionByIdSpec(int id)
        {
            Query.Where(f => f.SystemPermissionId == id);
        }
    }
}
