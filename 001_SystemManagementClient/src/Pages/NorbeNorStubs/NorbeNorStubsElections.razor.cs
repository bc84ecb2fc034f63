/*
 * Backs an authorized page that lists stub elections. On initialization it asks the page
 * permission service about the "NorbeNor Stubs" page and sends the user to the root if that page
 * is not viewable, then loads every election through the elections service. A single
 * create-or-edit dialog method serves both cases, with id zero meaning a new record. The list is
 * reloaded only when that dialog closes without being cancelled, and the _loading flag brackets
 * each load.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Net.Http;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    [Authorize]
    [Route("/NorbeNorStubsElections")]
    public partial class NorbeNorStubsElections
    {
        /// <summary>
        /// Starts true so the page shows as loading before the first fetch completes.
        /// </summary>
        private bool _loading = true;

        [Inject] public IStubsElectionsService StubsElectionsService { get; set; }
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }


        private List<StubsElectionsResponse> Elections { get; set; } = new();


        protected override async Task OnInitializedAsync()
        {
            await GetPagePermissions();
            await LoadData();
        }

        private async Task GetPagePermissions()
        {
            // Fills PagePermissionsService.Permissions, which the next check reads, so this await
            // must finish first.
            await PagePermissionsService.GetPagePermissions("NorbeNor Stubs");
            if (!PagePermissionsService.Permissions.PageIsViewable)
            {
                _navigationManager.NavigateTo("/", false, false);
            }
        }

        private async Task LoadData()
        {
            _loading = true;
            var response = await StubsElectionsService.GetAll();
            if (response.Succeeded)
            {
                Elections = response.Data;
            }
            else
            {
                // On failure the list is reset to empty rather than keeping earlier rows, and an
                // error snackbar is shown.
                Elections = new List<StubsElectionsResponse>();
                _snackBar.Add("Failed to load elections.", Severity.Error);
            }
            _loading = false;
        }

        private async Task AddUpdate(int id = 0)
        {
            var title = "Update Stub Election";
            // An id of zero, the default, marks a new election; any other id goes to the dialog as
            // the record to edit, so AddUpdate(5) opens "Update Stub Election" for id 5.
            if (id == 0)
            {
                title = "Create Stub Election";
            }

            var parameters = new DialogParameters<AddEditStubElection>
            {
                { parm => parm.Title, title },
                { parm => parm.StubElectionId, id }
            };

            var options = new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<AddEditStubElection>(title, parameters, options);
            var result = await dialog.Result;
            // Reload only when the dialog was confirmed; a cancelled dialog leaves the current
            // list as it is.
            if (!result.Canceled)
            {
                await LoadData();
            }
        }

        private async Task Refresh()
        {
            _loading = true;
            await LoadData();
            _loading = false;
        }

        #region User Interface

        #region Common

        #endregion



        #endregion
    }
}
