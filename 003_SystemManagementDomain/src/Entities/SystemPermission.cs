/*
 * A named permission of one system, with creation and change dates and a tracking id.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class SystemPermission : BaseEntity
{
    public int SystemPermissionId { get; set; }
    public string PermissionName { get; set; } = null!;
    public int FkSystemPermissionSystemId { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime ModifiedDate { get; set; }
    public int TrackingId { get; set; }
}
