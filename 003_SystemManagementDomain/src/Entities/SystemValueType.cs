/*
 * Names a value type by its internal and external names; settings and categories refer to it.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

public class SystemValueType : BaseEntity
{
    public int SystemValueTypeId { get; set; }
    public string InternalName { get; set; } = null!;
    public string ExternalName { get; set; } = null!;
}
