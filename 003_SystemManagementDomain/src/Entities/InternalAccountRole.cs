/*
 * Links an internal account to a system role, with creation and change dates; the role id is
 * nullable, so a link may have no role.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class InternalAccountRole : BaseEntity
{
    public int InternalAccountRoleId { get; set; }
    public int FkInternalAccountRoleInternalAccountId { get; set; }
    public int? FkInternalAccountRoleSystemRoleId { get; set; }
    public DateTime CreatedDate { get; set; }
    public DateTime ModifiedDate { get; set; }
    public int? TrackingId { get; set; }

    public SystemRole? FkInternalAccountRoleSystemRole { get; set; }
}
