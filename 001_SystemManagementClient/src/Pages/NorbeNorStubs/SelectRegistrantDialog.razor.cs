/*
 * Fetches all stubs registrants into a MudBlazor table inside a dialog, filters the rows by search
 * text, and closes the dialog with the chosen registrant id or cancels it. The list is reloaded
 * whenever parameters are set, and _loading is set before the fetch and cleared after it.
 * Selection goes through the cascaded dialog instance, so the caller reads the id from the dialog
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    [Authorize]
    public partial class SelectRegistrantDialog
    {
        private MudTable<StubsRegistrantResponse> _table;

        /// <summary>
        /// Starts true so the table shows as loading before the first fetch finishes.
        /// </summary>
        private bool _loading = true;

        private List<StubsRegistrantResponse> Registrants { get; set; } = new();

        [Parameter] public string Title { get; set; }

        [Inject] public IStubsRegistrantsService StubRegistrantService { get; set; }
        [Parameter] public EventCallback<int?> RegistrantSelected { get; set; }
        [CascadingParameter] MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// Runs on first render and again whenever the parent passes parameters, so the list is
        /// refetched each time.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            _loading = true;
            var getAllStubsRegistrant = await StubRegistrantService.GetAll();
            if (getAllStubsRegistrant.Succeeded)
            {
                Registrants = getAllStubsRegistrant.Data;
            }
            else
            {
                // On failure an empty list replaces any earlier rows, so stale data is not shown
                // alongside the error.
                Registrants = new List<StubsRegistrantResponse>();
                _snackBar.Add("Failed to load registrants.", Severity.Error);
            }
            _loading = false;
        }

        private async Task SelectRegistrant(int id)
        {
            // The id is returned as the dialog's Ok result rather than through the
            // RegistrantSelected callback.
            MudDialog.Close(DialogResult.Ok(id));
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private string _searchString = "";

        /// <summary>
        /// Single-argument form for the table's filter, reading the current search text.
        /// </summary>
        private bool FilterFunc1(StubsRegistrantResponse registrant) => FilterFunc(registrant, _searchString);

        private bool FilterFunc(StubsRegistrantResponse registrant, string searchString)
        {
            // Blank or whitespace search matches every row. Otherwise the row is kept if the name
            // or either address string contains the text, ignoring case, e.g. "oak" matches an
            // address containing "Oak St".
            if (string.IsNullOrWhiteSpace(searchString))
                return true;
            if (registrant.LastFirstMiddle.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (registrant.AddressAsHtmlString.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (registrant.CountyAndAddressAsHtmlString.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }
    }
}
