namespace SystemManagement.Shared.Authorization;

/// <summary>
/// The client makes every public static field of a type nested here a policy that requires a
/// "Permission" claim of the field's value. No page asks for such a policy, so none is declared.
/// </summary>
public static class Permissions
{
}
