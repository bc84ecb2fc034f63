using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.Application.Responses.System;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.PublicSettings
{
    /// <summary>
    /// A system's public account settings: pick a system, then create or edit them in
    /// AddEditPublicSettingDialog.
    /// </summary>
    [Authorize]
    [Route("/PublicSettings")]
    public partial class PublicSettings : ComponentBase
    {
        private bool _loading = true;
        private bool _fetchingSettings;
        private List<GetAllSystemsResponse> Systems { get; set; } = new();
        private List<GetExternalSettingsResponse> _settings = new();
        private GetAllSystemsResponse SelectedSystem { get; set; }

        [Inject] private ISystemService SystemService { get; set; }
        [Inject] private IExternalSettingService SettingService { get; set; }
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await PagePermissionsService.GetPagePermissions("Public System Settings");
            if (!PagePermissionsService.Permissions.PageIsViewable)
                _navigationManager.NavigateTo("/", false);

            var response = await SystemService.GetAll();
            if (response.Succeeded)
                Systems = response.Data;
            else
                _snackBar.Add("Failed to load systems.", Severity.Error);
            _loading = false;
        }

        private async Task LoadSettings(GetAllSystemsResponse selected)
        {
            SelectedSystem = selected;
            _fetchingSettings = true;
            var response = await SettingService.GetBySystemId(selected.Id);
            if (response.Succeeded)
            {
                _settings = response.Data;
            }
            else
            {
                _settings = new List<GetExternalSettingsResponse>();
                _snackBar.Add("Failed to load the settings.", Severity.Error);
            }

            _fetchingSettings = false;
        }

        /// <summary>
        /// Setting id 0 opens the dialog in create mode; an edit passes the row's id.
        /// </summary>
        private async Task AddUpdate(int settingId, string title)
        {
            var parameters = new DialogParameters<AddEditPublicSettingDialog>
            {
                { x => x.Title, title },
                { x => x.SystemId, SelectedSystem.Id },
                { x => x.SettingId, settingId }
            };
            var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<AddEditPublicSettingDialog>(title, parameters, options);
            var result = await dialog.Result;
            if (!result.Canceled)
                await LoadSettings(SelectedSystem);
        }
    }
}
