/*
 * Confirmation dialog for signing out. Cancel just dismisses it. Submit removes the stored tokens
 * and user image, marks the user as logged out, closes the dialog and goes to the login page.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.ClientInfrastructure.Constants;

namespace SystemManagement.Client.Shared.Dialogs;

/// <summary>
/// Asks before signing out; confirming signs out as /admin/logout does and shows the login page.
/// </summary>
public partial class Logout
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = default!;
    [Parameter] public string ContentText { get; set; } = string.Empty;
    [Parameter] public string ButtonText { get; set; } = string.Empty;
    [Parameter] public Color Color { get; set; }
    [Parameter] public string? CurrentUserId { get; set; }

    private void Cancel() => MudDialog.Cancel();

    private async Task Submit()
    {
        await _localStorage.RemoveItemAsync(StorageConstants.Tokens.AuthToken);
        await _localStorage.RemoveItemAsync(StorageConstants.Tokens.RefreshToken);
        await _localStorage.RemoveItemAsync(StorageConstants.Tokens.UserImageURL);
        _stateProvider.MarkUserAsLoggedOut();
        MudDialog.Close();
        // The second argument forces a full page load, so the client starts again without the
        // signed-in user's in-memory state.
        _navigationManager.NavigateTo("/admin/login", true);
    }
}
