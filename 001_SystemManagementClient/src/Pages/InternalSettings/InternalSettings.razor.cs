using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Application.Responses.System;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.InternalSettings
{
    /// <summary>
    /// A system's internal account settings: pick a system, then create or edit them in
    /// AddEditInternalSettingDialog.
    /// </summary>
    [Authorize]
    [Route("/InternalSettings")]
    public partial class InternalSettings : ComponentBase
    {
        private bool _loading = true;
        private bool _fetchingSettings;
        private List<GetAllSystemsResponse> Systems { get; set; } = new();
        private List<GetInternalSettingsResponse> _settings = new();
        private GetAllSystemsResponse SelectedSystem { get; set; }

        [Inject] private ISystemService SystemService { get; set; }
        [Inject] private IInternalSettingService SettingService { get; set; }
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            await PagePermissionsService.GetPagePermissions("Internal System Settings");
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
                _settings = new List<GetInternalSettingsResponse>();
                _snackBar.Add("Failed to load the settings.", Severity.Error);
            }

            _fetchingSettings = false;
        }

        /// <summary>
        /// Setting id 0 opens the dialog in create mode; an edit passes the row's id.
        /// </summary>
        private async Task AddUpdate(int settingId, string title)
        {
            var parameters = new DialogParameters<AddEditInternalSettingDialog>
            {
                { x => x.Title, title },
                { x => x.SystemId, SelectedSystem.Id },
                { x => x.SettingId, settingId }
            };
            var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<AddEditInternalSettingDialog>(title, parameters, options);
            var result = await dialog.Result;
            if (!result.Canceled)
                await LoadSettings(SelectedSystem);
        }
    }
}
