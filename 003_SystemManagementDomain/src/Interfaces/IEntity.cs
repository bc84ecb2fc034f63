namespace SystemManagement.Domain.Interfaces;

/// <summary>
/// Marks a type that repositories may store.
/// </summary>
public interface IEntity
{
}
