/*
 * Runs the flow the settings pages share. On start it looks up the page's permissions and loads
 * all systems. LoadSettings then fetches the chosen system's settings through the subclass's
 * GetSettings, and AddUpdate opens the page's dialog and fetches again when the dialog closes
 * without cancelling. SelectedSystem ties these steps together: AddUpdate reads it, so a system
 * must have been loaded before a dialog can open.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Responses.System;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Client.Pages
{
    /// <summary>
    /// What the three settings list pages share: pick a system, list its settings, then create or
    /// edit one in the page's dialog, which takes Title, SystemId and SettingId.
    /// </summary>
    public abstract class SettingsListPage<TSetting, TDialog> : ComponentBase where TDialog : IComponent
    {
        /// <summary>
        /// True until the system list request finishes, whether that request succeeded or failed.
        /// </summary>
        protected bool _loading = true;
        /// <summary>
        /// True only while LoadSettings waits for GetSettings.
        /// </summary>
        protected bool _fetchingSettings;
        protected List<GetAllSystemsResponse> Systems { get; set; } = new();
        protected List<TSetting> _settings = new();
        protected GetAllSystemsResponse SelectedSystem { get; set; }

        [Inject] private ISystemService SystemService { get; set; }
        [Inject] protected IPagePermissionService PagePermissionsService { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private ISnackbar Snackbar { get; set; }
        [Inject] private IDialogService Dialogs { get; set; }

        /// <summary>
        /// The page name whose permissions govern the page.
        /// </summary>
        protected abstract string PageName { get; }

        protected abstract Task<IResult<List<TSetting>>> GetSettings(int systemId);

        protected override async Task OnInitializedAsync()
        {
            await PagePermissionsService.GetPagePermissions(PageName);
            // Permissions is read only once GetPagePermissions has finished for this page name.
            if (!PagePermissionsService.Permissions.PageIsViewable)
                Navigation.NavigateTo("/", false);

            var response = await SystemService.GetAll();
            if (response.Succeeded)
                Systems = response.Data;
            else
                Snackbar.Add("Failed to load systems.", Severity.Error);
            // Also cleared when the request fails, so a failed systems load still ends the loading
            // state, with the system list left empty.
            _loading = false;
        }

        protected async Task LoadSettings(GetAllSystemsResponse selected)
        {
            // Stored before the fetch, so AddUpdate and the reload after a dialog use this system
            // even if the fetch fails.
            SelectedSystem = selected;
            _fetchingSettings = true;
            var response = await GetSettings(selected.Id);
            if (response.Succeeded)
            {
                _settings = response.Data;
            }
            else
            {
                // A fresh empty list, so the previous system's rows are not shown under the newly
                // selected system.
                _settings = new List<TSetting>();
                Snackbar.Add("Failed to load the settings.", Severity.Error);
            }

            _fetchingSettings = false;
        }

        /// <summary>
        /// Setting id 0 opens the dialog in create mode; an edit passes the row's id.
        /// </summary>
        protected async Task AddUpdate(int settingId, string title)
        {
            // Reading SelectedSystem.Id throws if no system has been loaded yet.
            var parameters = new DialogParameters
            {
                { "Title", title },
                { "SystemId", SelectedSystem.Id },
                { "SettingId", settingId }
            };
            var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true };
            var dialog = await Dialogs.ShowAsync<TDialog>(title, parameters, options);
            var result = await dialog.Result;
            // Only a dialog closed without cancelling causes the same system's settings to be
            // fetched again.
            if (!result.Canceled)
                await LoadSettings(SelectedSystem);
        }
    }
}
