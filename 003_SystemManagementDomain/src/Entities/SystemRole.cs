using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class SystemRole : BaseEntity
{
    public int SystemRoleId { get; set; }
    public string RoleName { get; set; } = null!;
    public int? FkSystemRoleSystemId { get; set; }
    public bool IsDefaultRole { get; set; }
    /// <summary>
    /// Whether the role is active.
    /// </summary>
    public bool IsRoleStatus { get; set; }
    /// <summary>
    /// Id of the internal account that created the role.
    /// </summary>
    public int CreatedBy { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime ModifiedDate { get; set; }
    public int TrackingId { get; set; }
}
