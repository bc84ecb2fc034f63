namespace SystemManagement.Application.Enums;

/// <summary>
/// Internal account enumerations; imported with using static by the user handlers.
/// </summary>
public static class InternalAccountEnums
{
}
