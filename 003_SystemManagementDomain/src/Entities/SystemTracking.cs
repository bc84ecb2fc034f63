using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// Tracking record of one account; only one of the two account ids is set.
/// </summary>
public class SystemTracking : BaseEntity
{
    public int SystemTrackingId { get; set; }
    public int? FkSystemTrackingInternalAccountId { get; set; }
    public int? FkSystemTrackingPublicAccountId { get; set; }
}
