/*
 * Links a system role to a system permission; the role id is nullable, while the permission id is
 * required.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class SystemRolePermission : BaseEntity
{
    public int SystemRolePermissionId { get; set; }
    public int? FkSystemRolePermissionSystemRoleId { get; set; }
    public int FkSystemRolePermissionSystemPermissionId { get; set; }
    public int TrackingId { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime ModifiedDate { get; set; }
}
