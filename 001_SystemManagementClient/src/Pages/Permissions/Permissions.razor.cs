/*
 * Razor page code-behind that first asks the page-permission service whether the "Permissions"
 * page is viewable and navigates to "/" if not, then loads all systems. Choosing a system stores
 * it as SelectedSystem and fetches its permissions into _permissions. The add/edit dialog needs
 * SelectedSystem to be set, and a non-cancelled result refetches that system's permissions.
 * _loading and _fetchingPermissions are true only while their fetches are running.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.Application.Responses.System;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Permissions
{
    [Authorize]
    [Route("/Permissions")]
    public partial class Permissions : ComponentBase
    {
        private bool _loading = true;
        private bool _canCreatePermission = true;
        private bool _fetchingPermissions;
        private List<GetAllSystemsResponse> Systems { get; set; } = new();
        [Inject] private IPermissionsService PermissionsService { get; set; }

        private List<GetPermissionsBySystemResponse> _permissions = new();
        private MudTable<GetPermissionsBySystemResponse> _table;
        [Inject] private ISystemService SystemService { get; set; }
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The permission check runs before LoadData, but the redirect does not end this
            // method, so systems are still fetched afterwards.
            await GetPagePermissions();
            await LoadData();
        }

        private async Task GetPagePermissions()
        {
            await PagePermissionsService.GetPagePermissions("Permissions");
            // Permissions is read from the service after the await, so GetPagePermissions must
            // have filled it in first.
            if (!PagePermissionsService.Permissions.PageIsViewable)
            {
                _navigationManager.NavigateTo("/", false);
            }
        }

        private async Task LoadData()
        {
            _loading = true;
            await LoadSystems();
            _loading = false;
        }

        private async Task LoadSystems()
        {
            var response = await SystemService.GetAll();
            if (response.Succeeded)
                Systems = response.Data;
            else
            {
                // On failure Systems becomes an empty list rather than null, so code reading
                // Systems never has to check for null.
                Systems = new List<GetAllSystemsResponse>();
                _snackBar.Add("Failed to load systems..", Severity.Error);
            }
        }

        private GetAllSystemsResponse SelectedSystem { get; set; }

        private async Task LoadPermissions(GetAllSystemsResponse selected)
        {
            // SelectedSystem is set before the fetch so that AddUpdate and the reload after the
            // dialog use this system.
            SelectedSystem = selected;
            _fetchingPermissions = true;
            var response = await PermissionsService.GetBySystem(selected.Id);
            if (response.Succeeded)
            {
                _permissions = response.Data;
            }
            else
            {
                _permissions = new List<GetPermissionsBySystemResponse>();
                _snackBar.Add("Failed to load permissions", Severity.Error);
            }

            _fetchingPermissions = false;
        }

        private string _searchString = "";

        /// <summary>
        /// SelectedSystem must be set before this is called, or reading SelectedSystem.Id throws;
        /// permissionId defaults to 0 when no id is given.
        /// </summary>
        private async Task AddUpdate(int permissionId = 0, string title = "Create Permission")
        {
            var parameters = new DialogParameters<AddEditPermissionDialog>
            {
                {x => x.PermissionId, permissionId},
                {x => x.Title, title},
                {x => x.SystemId, SelectedSystem.Id}
            };
            var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true};
            var dialog = await _dialogService.ShowAsync<AddEditPermissionDialog>("Create Permission", parameters, options);
            var result = await dialog.Result;
            // Only a confirmed dialog triggers a refetch, which replaces _permissions with fresh
            // data from the server.
            if (!result.Canceled)
            {
                await LoadPermissions(SelectedSystem);
            }
        }
        private bool FilterFunc1(GetPermissionsBySystemResponse permission) => FilterFunc(permission, _searchString);

        private bool FilterFunc(GetPermissionsBySystemResponse permission, string searchString)
        {
            // A null, empty or whitespace search matches every row; otherwise the name is checked
            // as a case-insensitive substring, so "adm" matches "Admin.Read".
            if (string.IsNullOrWhiteSpace(searchString))
                return true;
            if (permission.Name.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }
    }
}
