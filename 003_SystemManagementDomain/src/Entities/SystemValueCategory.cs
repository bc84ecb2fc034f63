/*
 * Groups system values for one system under one value type, with internal and external names and
 * an enabled flag; the value type navigation is required.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class SystemValueCategory : BaseEntity
{
    public int SystemValueCategoryId { get; set; }
    public string InternalName { get; set; } = null!;
    public string ExternalName { get; set; } = null!;
    public bool IsCategoryEnabled { get; set; }
    public int FkSystemValueCategorySystemId { get; set; }
    public int FkSystemValueCategorySystemValueTypeId { get; set; }
    public int? TrackingId { get; set; }

    public SystemValueType FkSystemValueCategorySystemValueType { get; set; } = null!;
}
