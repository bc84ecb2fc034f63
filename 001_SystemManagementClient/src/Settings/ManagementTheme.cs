/*
 * Holds one shared MudBlazor theme built with the library's defaults.
 */
using MudBlazor;

namespace SystemManagement.Client.Settings;

public static class ManagementTheme
{
    public static MudTheme DefaultTheme { get; } = new();
}
