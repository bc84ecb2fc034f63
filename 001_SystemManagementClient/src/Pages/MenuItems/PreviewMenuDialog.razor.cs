/*
 * Loads the preview menu items for the system named by SystemId whenever the parameters are set,
 * and shows an error message if the lookup fails. Close dismisses the surrounding dialog.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.MenuItems;

[Authorize]
public partial class PreviewMenuDialog
{
    /// <summary>
    /// Starts true so the first render, before the load finishes, already shows as loading.
    /// </summary>
    private bool _isLoading = true;
    private List<GetMenuItemResponse> _menuItems = new();

    [CascadingParameter]
    private MudDialogInstance MudDialog { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public int SystemId { get; set; }

    [Inject]
    private IMenuItemService MenuItemService { get; set; }

    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
    }

    private async Task LoadData()
    {
        // Set again on each reload, since a changed SystemId triggers a new fetch.
        _isLoading = true;

        var response = await MenuItemService.GetPreviewMenuItems(SystemId);
        if (response.Succeeded)
        {
            _menuItems = response.Data;
        }
        else
        {
            // On failure no entries are shown, not those of the previously loaded system.
            _menuItems = new();
            _snackBar.Add("Unable to find the menu items for the system.", Severity.Error);
        }

        // Reached on both outcomes, so loading ends even after a failed lookup.
        _isLoading = false;
    }

    private void Close()
    {
        MudDialog.Close();
    }
}
