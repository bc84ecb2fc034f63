using SystemManagement.Domain.Interfaces;

namespace SystemManagement.Domain.Common;

/// <summary>
/// Base of every entity; the unit of work hands out repositories only for BaseEntity types.
/// </summary>
public abstract class BaseEntity : IEntity
{
}
