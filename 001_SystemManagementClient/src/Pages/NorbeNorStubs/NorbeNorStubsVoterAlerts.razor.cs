/*
 * Shows a sortable, paged table of stub voter alerts fetched from an injected service, with create
 * and edit dialogs, gated by page permissions. OnInitializedAsync loads permissions first. If the
 * page is not viewable it navigates to the root and skips loading; otherwise LoadData fills the
 * list. BuildRenderTree draws a progress bar while the loading flag is set and the MudTable
 * otherwise, with the helper methods supplying toolbar, header, row and pager fragments.
 * AllowCreate and AllowEdit decide whether the Create button and the Actions column appear, and a
 * dialog closed without cancelling reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    /// <summary>
    /// Access depends on both the Authorize attribute and, separately, the page permissions loaded
    /// in OnInitializedAsync.
    /// </summary>
    [Authorize]
    [Route("/NorbeNorStubsVoterAlerts")]
    public class NorbeNorStubsVoterAlerts : ComponentBase
    {
        public const string PageName = "NorbeNorStubsVoterAlerts";

        [Inject]
        public IStubsVoterAlertsService? StubsVoterAlertsService { get; set; }

        [Inject]
        private IHttpInterceptorManager _interceptor { get; set; }

        [Inject]
        private AuthStateProvider _stateProvider { get; set; }

        [Inject]
        private IJSRuntime _jsRuntime { get; set; }

        [Inject]
        private ILocalStorageService _localStorage { get; set; }

        [Inject]
        private HttpClient _httpClient { get; set; }

        [Inject]
        private IDialogService _dialogService { get; set; }

        [Inject]
        private ISnackbar _snackBar { get; set; }

        [Inject]
        private IAuthorizationService _authorizationService { get; set; }

        [Inject]
        private NavigationManager _navigationManager { get; set; }

        /// <summary>
        /// Nullable, and the initialization path checks it for null, but the toolbar, header and
        /// row builders read its Permissions directly.
        /// </summary>
        [Inject]
        private IPagePermissionService? PagePermissionsService { get; set; }

        /// <summary>
        /// Starts true, so the first render, which happens while initialization is still awaiting,
        /// shows the progress bar instead of an empty table.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Starts as an empty list, so the table has a non-null Items value before any data arrives
        /// or after a failed load.
        /// </summary>
        private List<StubsVoterAlertResponse> VoterAlerts { get; set; } = new List<StubsVoterAlertResponse>();

        /// <summary>
        /// Order matters: permissions must be known before LoadData runs and before the render
        /// fragments read AllowCreate and AllowEdit.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await GetPagePermissions();
            // With no permission service the null-conditional chain yields null, and null == false
            // is false, so data is still loaded.
            if (PagePermissionsService?.Permissions.PageIsViewable == false) return;
            await LoadData();
        }

        private async Task GetPagePermissions()
        {
            if (PagePermissionsService != null)
            {
                // The string is the page key passed to the permission service; Permissions is read
                // only after this await completes.
                await PagePermissionsService.GetPagePermissions("NorbeNor Stubs");
                if (PagePermissionsService.Permissions.PageIsViewable == false)
                {
                    // OnInitializedAsync then stops before LoadData.
                    _navigationManager.NavigateTo("/", forceLoad: false);
                }
            }
        }

        /// <summary>
        /// Does nothing when the service is absent, leaving the list and the loading flag as they
        /// were.
        /// </summary>
        private async Task LoadData()
        {
            if (StubsVoterAlertsService != null)
            {
                _loading = true;

                var response = await StubsVoterAlertsService.GetAll();
                // Only a Succeeded value of exactly true takes the returned data; anything else is
                // handled as a failure.
                if (response.Succeeded == true)
                {
                    VoterAlerts = response.Data;
                }
                else
                {
                    // On failure the old rows are replaced with an empty list, so the table never
                    // shows stale data beside the error snackbar.
                    VoterAlerts = new List<StubsVoterAlertResponse>();
                    _snackBar.Add("Failed to load VoterAlerts.", Severity.Error);
                }

                _loading = false;
            }
        }

        /// <summary>
        /// An id of 0 means create and any other id means edit the alert with that id. For example,
        /// the edit button of a row with Id 12 opens "Update Stub Voter Alert" with
        /// StubVoterAlertId 12, while the Create button passes 0.
        /// </summary>
        private async Task AddUpdate(int id = 0)
        {
            var title = "Update Stub Voter Alert";

            if (id == 0)
            {
                title = "Create Stub Voter Alert";
            }

            var parameters = new DialogParameters<AddEditStubVoterAlert>
            {
                { x => x.Title, title },
                { x => x.StubVoterAlertId, id },
            };
            var options = new DialogOptions { MaxWidth = MaxWidth.Medium, FullWidth = true };
            // The dialog component receives the title and id through the typed parameters and does
            // the actual saving itself.
            var dialog = await _dialogService.ShowAsync<AddEditStubVoterAlert>(title, parameters, options);
            var result = await dialog.Result;

            // Reloading only on a non-cancelled result keeps the table unchanged when the user
            // closes the dialog without saving.
            if (result.Canceled == false)
            {
                await LoadData();
            }
        }

        /// <summary>
        /// Because this runs as an event callback, Blazor re-renders when the awaited load first
        /// yields. The true flag then shows the progress bar until the load completes.
        /// </summary>
        private async Task Refresh()
        {
            _loading = true;
            await LoadData();
            _loading = false;
        }

        /// <summary>
        /// Sequence numbers are fixed literals per source position so Blazor's diff can match
        /// frames between renders; they must stay unique and increasing within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIcon>(0);
            builder.AddComponentParameter(1, "Style", "height:.75em");
            builder.AddComponentParameter(2, "Icon", Icons.Material.Filled.HowToVote);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");

            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Style", "display:inline");
            builder.AddComponentParameter(6, "Typo", Typo.h5);
            builder.AddComponentParameter(7, "GutterBottom", true);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(title => title.AddContent(0, "NorbeNor Stub Voter Alerts")));
            builder.CloseComponent();

            if (_loading)
            {
                builder.OpenComponent<MudProgressLinear>(9);
                builder.AddComponentParameter(10, "Color", Color.Primary);
                builder.AddComponentParameter(11, "Indeterminate", true);
                builder.AddComponentParameter(12, "Class", "my-7");
                builder.CloseComponent();
                // Returning here skips building the table entirely while loading, so the table
                // fragments never run on a partial list.
                return;
            }

            builder.OpenComponent<MudTable<StubsVoterAlertResponse>>(13);
            builder.AddComponentParameter(14, "Hover", true);
            builder.AddComponentParameter(15, "Elevation", 25);
            builder.AddComponentParameter(16, "Items", VoterAlerts);
            builder.AddComponentParameter(17, "Dense", true);
            builder.AddComponentParameter(18, "Striped", true);
            // The fragments are method groups on this instance, so they read the current
            // permissions and list each time the table renders them.
            builder.AddComponentParameter(19, "ToolBarContent", (RenderFragment)RenderToolBar);
            builder.AddComponentParameter(20, "HeaderContent", (RenderFragment)RenderHeader);
            builder.AddComponentParameter(21, "RowTemplate", (RenderFragment<StubsVoterAlertResponse>)RenderRow);
            builder.AddComponentParameter(22, "PagerContent", (RenderFragment)RenderPager);
            builder.CloseComponent();
        }

        /// <summary>
        /// Both buttons sit in one div. The MudSpacer after it fills the remaining toolbar width.
        /// </summary>
        private void RenderToolBar(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "justify-center mud-text-align-center");

            // The Create button is rendered only when AllowCreate is true; the Refresh button is
            // always present.
            if (PagePermissionsService.Permissions.AllowCreate)
            {
                builder.OpenComponent<MudButton>(2);
                builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(0)));
                builder.AddComponentParameter(4, "DisableElevation", true);
                builder.AddComponentParameter(5, "Variant", Variant.Filled);
                builder.AddComponentParameter(6, "Color", Color.Primary);
                builder.AddComponentParameter(7, "StartIcon", Icons.Material.Filled.Add);
                builder.AddComponentParameter(8, "IconColor", Color.Surface);
                builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Create")));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudButton>(10);
            builder.AddComponentParameter(11, "DisableElevation", true);
            builder.AddComponentParameter(12, "Variant", Variant.Filled);
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
            builder.AddComponentParameter(14, "Class", "ml-2");
            builder.AddComponentParameter(15, "StartIcon", Icons.Material.Filled.Refresh);
            builder.AddComponentParameter(16, "IconColor", Color.Surface);
            builder.AddComponentParameter(17, "Color", Color.Secondary);
            builder.AddComponentParameter(18, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Refresh")));
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<MudSpacer>(19);
            builder.CloseComponent();
        }

        private void RenderHeader(RenderTreeBuilder builder)
        {
            // Each RenderSortHeader call reuses sequence numbers 0 to 3, so every call is wrapped
            // in its own region to keep those numbers from colliding.
            builder.OpenRegion(0);
            // Id starts sorted descending and the name and county columns ascending; a null
            // direction leaves InitialDirection unset.
            RenderSortHeader(builder, "Id", x => x.Id, SortDirection.Descending);
            builder.CloseRegion();

            builder.OpenRegion(1);
            RenderSortHeader(builder, "Registrant", x => x.RegistrantLastFirstMiddle, SortDirection.Ascending);
            builder.CloseRegion();

            builder.OpenRegion(2);
            RenderSortHeader(builder, "County", x => x.CountyExternalName, SortDirection.Ascending);
            builder.CloseRegion();

            builder.OpenRegion(3);
            RenderSortHeader(builder, "Alert Trigger", x => x.AlertTrigger, null);
            builder.CloseRegion();

            builder.OpenRegion(4);
            RenderSortHeader(builder, "Unique Identifier", x => x.UniqueIdentifier, null);
            builder.CloseRegion();

            // Uses the same AllowEdit test as RenderRow so the header and row cell counts stay
            // aligned.
            if (PagePermissionsService.Permissions.AllowEdit)
            {
                builder.OpenComponent<MudTh>(5);
                builder.AddComponentParameter(6, "Style", "text-align:right");
                builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Actions")));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The sortBy selector returns object so columns of different types share one helper;
        /// MudTableSortLabel sorts rows by the values it returns.
        /// </summary>
        private static void RenderSortHeader(RenderTreeBuilder builder, string title, Func<StubsVoterAlertResponse, object> sortBy, SortDirection? initialDirection)
        {
            builder.OpenComponent<MudTh>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudTableSortLabel<StubsVoterAlertResponse>>(0);
                // Adding the parameter only when a direction is given leaves the sort label's own
                // default in place for unsorted columns.
                if (initialDirection.HasValue)
                {
                    cell.AddComponentParameter(1, "InitialDirection", initialDirection.Value);
                }
                cell.AddComponentParameter(2, "SortBy", sortBy);
                cell.AddComponentParameter(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, title)));
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// MudTable calls this once per item, and the returned fragment captures that item as
        /// context for its cells and its edit button.
        /// </summary>
        private RenderFragment RenderRow(StubsVoterAlertResponse context) => builder =>
        {
            builder.OpenRegion(0);
            // The numeric Id is turned into a string because the cell helper only accepts text.
            RenderDataCell(builder, "Id", context.Id.ToString());
            builder.CloseRegion();

            builder.OpenRegion(1);
            RenderDataCell(builder, "Registrant", context.RegistrantLastFirstMiddle);
            builder.CloseRegion();

            builder.OpenRegion(2);
            RenderDataCell(builder, "County", context.CountyExternalName);
            builder.CloseRegion();

            builder.OpenRegion(3);
            RenderDataCell(builder, "Alert Trigger", context.AlertTrigger);
            builder.CloseRegion();

            builder.OpenRegion(4);
            RenderDataCell(builder, "Unqiue Identifier", context.UniqueIdentifier);
            builder.CloseRegion();

            // The Actions cell is added only when AllowEdit is true, matching the header column
            // built in RenderHeader.
            if (PagePermissionsService.Permissions.AllowEdit)
            {
                builder.OpenComponent<MudTd>(5);
                builder.AddComponentParameter(6, "DataLabel", "Actions");
                builder.AddComponentParameter(7, "Style", "text-align: right");
                builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenComponent<MudIconButton>(0);
                    // The lambda captures context, so each row's button opens the dialog for that
                    // row's own Id.
                    cell.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(context.Id)));
                    cell.AddComponentParameter(2, "Variant", Variant.Filled);
                    cell.AddComponentParameter(3, "Color", Color.Primary);
                    cell.AddComponentParameter(4, "Size", Size.Small);
                    cell.AddComponentParameter(5, "Icon", Icons.Material.Filled.Edit);
                    cell.AddComponentParameter(6, "aria-label", "edit");
                    cell.CloseComponent();
                }));
                builder.CloseComponent();
            }
        };

        /// <summary>
        /// DataLabel names the column for MudTable's stacked small-screen layout. Only Text is
        /// given to the highlighter.
        /// </summary>
        private static void RenderDataCell(RenderTreeBuilder builder, string dataLabel, string text)
        {
            builder.OpenComponent<MudTd>(0);
            builder.AddComponentParameter(1, "DataLabel", dataLabel);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudHighlighter>(0);
                cell.AddComponentParameter(1, "Text", text);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// A default MudTablePager with no parameters set; it pages the table's Items.
        /// </summary>
        private static void RenderPager(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTablePager>(0);
            builder.CloseComponent();
        }
    }
}
