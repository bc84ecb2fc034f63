/*
 * A named value in a value category, held in its integer, text or bit field, with an optional
 * enabled flag.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class SystemValue : BaseEntity
{
    public int SystemValueId { get; set; }
    public int FkSystemValueSystemValueCategoryId { get; set; }
    public string InternalName { get; set; } = null!;
    public string ExternalName { get; set; } = null!;
    public int? IntValue { get; set; }
    public string? VarcharValue { get; set; }
    public bool? BitValue { get; set; }
    public bool? IsValueEnabled { get; set; }
}
