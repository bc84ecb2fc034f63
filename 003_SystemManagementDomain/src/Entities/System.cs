using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// A managed system. Write it qualified (Domain.Entities.System), since the name is also the BCL's
/// root namespace.
/// </summary>
public class System : BaseEntity
{
    public int SystemId { get; set; }
    public string InternalName { get; set; } = null!;
    public string PublicName { get; set; } = null!;

    public ICollection<SystemSetting> SystemSetting { get; set; } = new List<SystemSetting>();
}
