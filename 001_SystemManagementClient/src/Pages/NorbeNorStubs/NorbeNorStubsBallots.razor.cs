/*
 * Shows a permission-gated page that lists stub ballot data records, optionally narrowed by one
 * selected registrant and/or one selected election. On initialization the page loads its
 * permissions first and loads data only when the page is viewable. LoadData picks one of four
 * service queries depending on which filter Ids are nonzero. The selection dialogs and the
 * add/edit dialog change that state and then call LoadData again. BuildRenderTree reads the shared
 * fields _loading, SelectedRegistrant, SelectedElection and Ballots to draw the header, a progress
 * bar or filter row, and a sortable, paged table.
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
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.Shared.Wrapper;




namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    /// <summary>
    /// Requires an authorized user before the route renders; finer page-level access is checked
    /// separately through the page permission service.
    /// </summary>
    [Authorize]
    [Route("/NorbeNorStubsBallots")]
    public class NorbeNorStubsBallots : ComponentBase
    {
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private AuthStateProvider _stateProvider { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ILocalStorageService _localStorage { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        /// <summary>
        /// Holds the Permissions object filled by GetPagePermissions; OnInitializedAsync reads
        /// PageIsViewable from it after that call completes.
        /// </summary>
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] public IStubsRegistrantsService StubRegistrantService { get; set; }
        [Inject] public IStubsElectionsService StubsElectionsService { get; set; }
        [Inject] public IStubsBallotDataService StubsBallotDataService { get; set; }

        

        
        /// <summary>
        /// Starts true so the first render shows only the title and progress bar; BuildRenderTree
        /// returns early until LoadData finishes and clears it.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// Null until the first LoadData, which swaps in the placeholder; an Id of 0 means "no
        /// registrant filter" throughout the page.
        /// </summary>
        private StubsRegistrantResponse SelectedRegistrant { get; set; }
        private StubsElectionsResponse SelectedElection { get; set; }


    
        /// <summary>
        /// Rebuilt by every LoadData and bound as the table's Items, so whatever the last query
        /// returned is what the table shows.
        /// </summary>
        private List<StubsBallotDataResponse> Ballots { get; set; }

        /// <summary>
        /// Builds a new placeholder on every access, with Id left at its default of 0, which
        /// LoadData treats as "no filter"; only the label text distinguishes it for display.
        /// </summary>
        private StubsRegistrantResponse RegistrantNotSelected => new StubsRegistrantResponse() { LastName = "filter by registrant" };
        private StubsElectionsResponse ElectionNotSelected => new StubsElectionsResponse() { Name = "filter by election" }; 

        /// <summary>
        /// Permissions must be fetched before any data: when the page is not viewable, the method
        /// returns without querying ballots, and _loading stays true so only the progress bar
        /// renders.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await GetPagePermissions();
            // GetPagePermissions only starts navigation and does not stop this method, so this
            // second check is what keeps LoadData from running for a user without view rights.
            if (!PagePermissionsService.Permissions.PageIsViewable) return;
            await LoadData();
        }


        /// <summary>
        /// Loads the permissions for the "NorbeNor Stubs" page key into the shared service. If the
        /// page is not viewable, the user is sent to the root route as a normal navigation.
        /// </summary>
        private async Task GetPagePermissions()
        {
            // Permissions are looked up by this page key; the shared service keeps the result in
            // its Permissions property for the checks that follow.
            await PagePermissionsService.GetPagePermissions("NorbeNor Stubs");

            if (!PagePermissionsService.Permissions.PageIsViewable)
            {
                _navigationManager.NavigateTo("/", forceLoad: false, replace: false);            }
        }

        private async Task LoadData()
        {
            // Set again here because LoadData is also reached from dialogs and buttons, not only
            // from initialization.
            _loading = true;
            
            // A fresh list keeps results from a previous filter from lingering; in the combined
            // branch it stays empty when no record matches.
            Ballots = new List<StubsBallotDataResponse>();

            // Replacing null with the placeholder lets the Id checks below run without a null
            // reference, e.g. on the first call when neither filter has been set.
            if(SelectedRegistrant == null)
            {            
                SelectedRegistrant = RegistrantNotSelected;
            }

            // Same guard for the election; after this both filters are non-null for the rest of
            // the method.
            if (SelectedElection == null) { SelectedElection = ElectionNotSelected; }

            // if they're both selected
            if(SelectedRegistrant.Id != 0 && SelectedElection.Id != 0)
            {
                // Both filters set, e.g. registrant 12 and election 3: the service returns a
                // single record, so it is wrapped into the list and the table shows one row, or
                // none if Data is null.
                var response = await StubsBallotDataService.GetByRegistrantIdAndElectionId(SelectedRegistrant.Id, SelectedElection.Id);
                if(response != null)
                {
                    if(response.Data != null)
                    {
                        Ballots.Add(response.Data);
                    }
                }
            } 
            else if(SelectedRegistrant.Id != 0)
            {
                // Registrant-only filter: the whole list from the service replaces Ballots, so
                // every ballot for that registrant across elections is shown.
                var response = await StubsBallotDataService.GetByRegistrantId(SelectedRegistrant.Id);
                if(response != null)
                {                    
                    Ballots = response.Data;
                }
            }
            else if(SelectedElection.Id != 0)
            {
                // Election-only filter: lists every registrant's ballot data for the chosen
                // election.
                var response = await StubsBallotDataService.GetByElectionId(SelectedElection.Id);
                if(response != null)
                {
                    Ballots = response.Data;
                }
            }
            else
            {
                // Neither filter set (both Ids 0): falls back to the unfiltered list, which is
                // also the path after ClearSelections.
                var response = await StubsBallotDataService.GetAll();
                if (response != null)
                {
                    Ballots = response.Data;
                }
            }


            
            // Clearing the flag lets the next render draw the filter grid and table instead of the
            // progress bar.
            _loading = false;
        }

        /// <summary>
        /// An id of 0 opens the dialog in create mode; a nonzero id, passed from a row's edit
        /// button, opens that record for editing.
        /// </summary>
        private async Task AddUpdate(int id = 0)
        {
            string title = "Edit Ballot data";
            if (id == 0)
            {
                title = "Add Ballot Data";
            }
            var registrantId = 0;
            // After LoadData the filters are placeholders rather than null, so an unset filter
            // passes Id 0 to the dialog, not a missing value.
            if (SelectedRegistrant != null)
            {
                registrantId = SelectedRegistrant.Id;
            }
            var electionId = 0;
            if(SelectedElection != null)
            {
                electionId = SelectedElection.Id;  
            }

            // The current filter Ids go to the dialog alongside the record id, so a new record can
            // start from the registrant and election already chosen on the page.
            var parameters = new DialogParameters<AddEditStubBallot>
            {
                {parm => parm.Title, title},
                {parm => parm.StubBallotDataId, id},
                {parm => parm.StubRegistrantId, registrantId },
                {parm => parm.StubElectionId, electionId }
            };
            var options = new DialogOptions() { MaxWidth = MaxWidth.Medium, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<AddEditStubBallot>(title, parameters, options);
            // Waits until the dialog closes; the table is reloaded only on a non-canceled close,
            // so a cancel leaves the current list untouched.
            var result = await dialog.Result;
            if (!result.Canceled)
            {
                await LoadData();
            }
        }

        /// <summary>
        /// Shows the progress bar around a reload with the current filters unchanged.
        /// </summary>
        private async Task Refresh()
        {
            _loading = true;
            await LoadData();
            _loading = false;
        }

        /// <summary>
        /// Resets both filters to Id-0 placeholders, so the following LoadData takes the unfiltered
        /// GetAll branch.
        /// </summary>
        private async Task ClearSelections()
        {
            _loading = true;
            SelectedRegistrant = RegistrantNotSelected;
            SelectedElection = ElectionNotSelected;
            await LoadData();
            _loading = false;   
        }

        /// <summary>
        /// Lets the user pick a registrant in a dialog, then fetches the full record so the field
        /// can show its name and the filter can use its Id.
        /// </summary>
        private async Task GetRegistrant()
        {
            var title = "Select A Registrant";
            var parameters = new DialogParameters<SelectRegistrantDialog>
            {
                { parm => parm.Title, title },
            };
            var options = new DialogOptions() { MaxWidth = MaxWidth.Small, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<SelectRegistrantDialog>(title, parameters, options);
            var result = await dialog.Result;

            if (!result.Canceled)
            {
                // The dialog is expected to return the registrant Id as a boxed int; any other
                // value in Data makes this cast throw InvalidCastException.
                int id = (int)result.Data;
                var response = await StubRegistrantService.GetById(id);
                if(response != null)
                {
                    // If the response exists but its Data is null, the filter becomes null here
                    // and LoadData's null guard turns it back into the placeholder, giving the
                    // same "no filter" result as a null response.
                    SelectedRegistrant = response.Data;
                } else
                {
                    SelectedRegistrant = RegistrantNotSelected;
                }
                await LoadData();
            }
        }

        /// <summary>
        /// Mirrors GetRegistrant for elections: the picked Id is resolved to a full record, then
        /// the list is reloaded with the new filter.
        /// </summary>
        private async Task GetElection()
        {
            var title = "Select An Election";
            var parameters = new DialogParameters<SelectElectionDialog>
            {
                { parm => parm.Title, title },
            };
            var options = new DialogOptions() { MaxWidth = MaxWidth.Small, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<SelectElectionDialog>(title, parameters, options);
            var result = await dialog.Result;

            if (!result.Canceled)
            {
                int id = (int)result.Data;
                // A null response resets to the placeholder; the other filter is kept, so choosing
                // an election while a registrant is set leads to the combined lookup.
                var response = await StubsElectionsService.GetById(id); 
                if (response != null)
                {
                    SelectedElection = response.Data;
                }
                else
                {
                    SelectedElection = ElectionNotSelected; 
                }
                await LoadData();
            }
        }

        /// <summary>
        /// The markup is built by hand with constant sequence numbers so Blazor's diff can match
        /// frames between renders; each nested RenderFragment numbers its own frames independently.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIcon>(0);
            builder.AddAttribute(1, "Style", "height:.75em");
            builder.AddAttribute(2, "Icon", Icons.Material.Filled.HowToVote);
            builder.CloseComponent();

            builder.OpenComponent<MudText>(3);
            builder.AddAttribute(4, "Style", "display:inline");
            builder.AddAttribute(5, "Typo", Typo.h5);
            builder.AddAttribute(6, "GutterBottom", true);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(title => title.AddContent(8, "NorbeNor Stub Ballots")));
            builder.CloseComponent();

            // While loading, only the icon, the title and an indeterminate bar render; the return
            // skips the filter grid and the table.
            if (_loading)
            {
                builder.OpenComponent<MudProgressLinear>(9);
                builder.AddAttribute(10, "Color", Color.Primary);
                builder.AddAttribute(11, "Indeterminate", true);
                builder.AddAttribute(12, "Class", "my-7");
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudGrid>(13);
            builder.AddAttribute(14, "Class", "pt-1");
            builder.AddAttribute(15, "Spacing", 1);
            // The grid holds the two filter displays, each followed by its search button, then the
            // clear-filters button.
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(17);
                grid.AddAttribute(18, "xs", 4);
                grid.AddAttribute(19, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudField>(20);
                    item.AddAttribute(21, "Label", "Filter By Registrant");
                    item.AddAttribute(22, "Variant", Variant.Outlined);
                    item.AddAttribute(23, "Adornment", Adornment.End);
                    // The fields are display-only; filters change only through the search dialogs
                    // and the clear button.
                    item.AddAttribute(24, "Disabled", true);
                    item.AddAttribute(25, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenElement(26, "b");
                        // The null-conditional access renders empty content instead of throwing if
                        // the filter is null at render time.
                        field.AddContent(27, SelectedRegistrant?.LastFirstMiddle);
                        field.CloseElement();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(28);
                grid.AddAttribute(29, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTooltip>(30);
                    item.AddAttribute(31, "Text", "search for a registrant");
                    item.AddAttribute(32, "Placement", Placement.Start);
                    item.AddAttribute(33, "ChildContent", (RenderFragment)(tip =>
                    {
                        tip.OpenComponent<MudIconButton>(34);
                        tip.AddAttribute(35, "Icon", Icons.Material.Filled.Search);
                        tip.AddAttribute(36, "Class", "ml-2");
                        tip.AddAttribute(37, "aria-label", "filter by registrant");
                        // Creating the callback with this as receiver makes the component
                        // re-render once the async handler completes, so the new filter and list
                        // appear.
                        tip.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetRegistrant));
                        tip.AddAttribute(39, "Color", Color.Primary);
                        tip.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(40);
                grid.AddAttribute(41, "xs", 4);
                grid.AddAttribute(42, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudField>(43);
                    item.AddAttribute(44, "Label", "Filter By Election");
                    item.AddAttribute(45, "Variant", Variant.Outlined);
                    item.AddAttribute(46, "Adornment", Adornment.End);
                    item.AddAttribute(47, "Disabled", true);
                    item.AddAttribute(48, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenElement(49, "b");
                        field.AddContent(50, SelectedElection?.Name);
                        field.CloseElement();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(51);
                grid.AddAttribute(52, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTooltip>(53);
                    item.AddAttribute(54, "Text", "search for an election");
                    item.AddAttribute(55, "Placement", Placement.Start);
                    item.AddAttribute(56, "ChildContent", (RenderFragment)(tip =>
                    {
                        tip.OpenComponent<MudIconButton>(57);
                        tip.AddAttribute(58, "Variant", Variant.Text);
                        tip.AddAttribute(59, "Icon", Icons.Material.Filled.Search);
                        tip.AddAttribute(60, "Class", "ml-2");
                        tip.AddAttribute(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GetElection));
                        tip.AddAttribute(62, "Color", Color.Primary);
                        tip.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(63);
                grid.AddAttribute(64, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTooltip>(65);
                    item.AddAttribute(66, "Text", "clear filters");
                    item.AddAttribute(67, "Placement", Placement.Start);
                    item.AddAttribute(68, "ChildContent", (RenderFragment)(tip =>
                    {
                        tip.OpenComponent<MudIconButton>(69);
                        tip.AddAttribute(70, "Variant", Variant.Text);
                        tip.AddAttribute(71, "Icon", Icons.Material.Filled.Clear);
                        tip.AddAttribute(72, "Class", "ml-2");
                        // Clicking clear resets both filters and reloads the unfiltered list
                        // through ClearSelections.
                        tip.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearSelections));
                        tip.AddAttribute(74, "Color", Color.Primary);
                        tip.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudSpacer>(75);
                grid.CloseComponent();
            }));
            builder.CloseComponent();

            // Local helper returning a fragment for a sortable column header; its sequence numbers
            // restart at 0 because it writes to a separate builder.
            RenderFragment SortableHeader(Func<StubsBallotDataResponse, object> sortBy, string text) => header =>
            {
                header.OpenComponent<MudTableSortLabel<StubsBallotDataResponse>>(0);
                // Every sortable column starts ascending; MudTable sorts rows with the sortBy
                // selector passed for that column.
                header.AddAttribute(1, "InitialDirection", SortDirection.Ascending);
                header.AddAttribute(2, "SortBy", sortBy);
                header.AddAttribute(3, "ChildContent", (RenderFragment)(label => label.AddContent(4, text)));
                header.CloseComponent();
            };

            // Wraps a cell's text in a highlighter; no highlighted fragment is supplied here, so
            // the text renders plainly.
            RenderFragment HighlightedCell(string text) => cell =>
            {
                cell.OpenComponent<MudHighlighter>(0);
                cell.AddAttribute(1, "Text", text);
                cell.CloseComponent();
            };

            builder.OpenComponent<MudTable<StubsBallotDataResponse>>(76);
            builder.AddAttribute(77, "Hover", true);
            builder.AddAttribute(78, "Elevation", 25);
            // The table reads Ballots on each render, so a reassignment by LoadData shows up at
            // the next render.
            builder.AddAttribute(79, "Items", Ballots);
            builder.AddAttribute(80, "Dense", true);
            builder.AddAttribute(81, "Bordered", true);
            builder.AddAttribute(82, "Class", "pt-5");
            builder.AddAttribute(83, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenElement(84, "div");
                toolbar.AddAttribute(85, "class", "justify-center mud-text-align-center");

                toolbar.OpenComponent<MudButton>(86);
                // The lambda passes 0 so the Create button always opens the dialog in add mode.
                toolbar.AddAttribute(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(0)));
                toolbar.AddAttribute(88, "DisableElevation", true);
                toolbar.AddAttribute(89, "Variant", Variant.Filled);
                toolbar.AddAttribute(90, "Color", Color.Primary);
                toolbar.AddAttribute(91, "StartIcon", Icons.Material.Filled.Add);
                toolbar.AddAttribute(92, "IconColor", Color.Surface);
                toolbar.AddAttribute(93, "ChildContent", (RenderFragment)(text => text.AddContent(94, "Create")));
                toolbar.CloseComponent();

                toolbar.OpenComponent<MudButton>(95);
                toolbar.AddAttribute(96, "DisableElevation", true);
                toolbar.AddAttribute(97, "Variant", Variant.Filled);
                toolbar.AddAttribute(98, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
                toolbar.AddAttribute(99, "Class", "ml-2");
                toolbar.AddAttribute(100, "StartIcon", Icons.Material.Filled.Refresh);
                toolbar.AddAttribute(101, "IconColor", Color.Surface);
                toolbar.AddAttribute(102, "Color", Color.Secondary);
                toolbar.AddAttribute(103, "ChildContent", (RenderFragment)(text => text.AddContent(104, "Refresh")));
                toolbar.CloseComponent();

                toolbar.CloseElement();

                toolbar.OpenComponent<MudSpacer>(105);
                toolbar.CloseComponent();
            }));
            builder.AddAttribute(106, "HeaderContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTh>(107);
                // Sorts by the registrant's combined name string, the same value shown in the row
                // cell.
                header.AddAttribute(108, "ChildContent", SortableHeader(x => x.RegistrantLastFirstMiddle, "Registrant"));
                header.CloseComponent();

                header.OpenComponent<MudTh>(109);
                header.AddAttribute(110, "ChildContent", SortableHeader(x => x.ElectionName, "Election"));
                header.CloseComponent();

                header.OpenComponent<MudTh>(111);
                // Sorts on the raw DataId value, while the cell shows its string form.
                header.AddAttribute(112, "ChildContent", SortableHeader(x => x.DataId, "Ballot Id"));
                header.CloseComponent();

                header.OpenComponent<MudTh>(113);
                header.AddAttribute(114, "ChildContent", SortableHeader(x => x.Status, "Status"));
                header.CloseComponent();

                header.OpenComponent<MudTh>(115);
                header.AddAttribute(116, "ChildContent", SortableHeader(x => x.StatusReason, "Status Reason"));
                header.CloseComponent();

                header.OpenComponent<MudTh>(117);
                header.AddAttribute(118, "Style", "text-align:right");
                header.AddAttribute(119, "ChildContent", (RenderFragment)(text => text.AddContent(120, "Actions")));
                header.CloseComponent();
            }));
            // Called once per item in Items; context is that row's record, used for both the cell
            // text and the edit button's Id.
            builder.AddAttribute(121, "RowTemplate", (RenderFragment<StubsBallotDataResponse>)(context => row =>
            {
                row.OpenComponent<MudTd>(122);
                row.AddAttribute(123, "DataLabel", "Registrant");
                row.AddAttribute(124, "ChildContent", HighlightedCell(context.RegistrantLastFirstMiddle));
                row.CloseComponent();

                row.OpenComponent<MudTd>(125);
                row.AddAttribute(126, "DataLabel", "Election");
                row.AddAttribute(127, "ChildContent", HighlightedCell(context.ElectionName));
                row.CloseComponent();

                row.OpenComponent<MudTd>(128);
                row.AddAttribute(129, "DataLabel", "Data Id");
                // DataId is turned into a string because the highlighter takes text.
                row.AddAttribute(130, "ChildContent", HighlightedCell(context.DataId.ToString()));
                row.CloseComponent();

                row.OpenComponent<MudTd>(131);
                row.AddAttribute(132, "DataLabel", "Status");
                row.AddAttribute(133, "ChildContent", HighlightedCell(context.Status));
                row.CloseComponent();

                row.OpenComponent<MudTd>(134);
                row.AddAttribute(135, "DataLabel", "Status Reason");
                row.AddAttribute(136, "ChildContent", HighlightedCell(context.StatusReason));
                row.CloseComponent();

                row.OpenComponent<MudTd>(137);
                row.AddAttribute(138, "DataLabel", "Actions");
                row.AddAttribute(139, "Style", "text-align: right");
                row.AddAttribute(140, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenComponent<MudIconButton>(141);
                    // The lambda captures this row's Id, so the button opens the dialog in edit
                    // mode for that exact record.
                    cell.AddAttribute(142, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(context.Id)));
                    cell.AddAttribute(143, "Variant", Variant.Filled);
                    cell.AddAttribute(144, "Color", Color.Primary);
                    cell.AddAttribute(145, "Size", Size.Small);
                    cell.AddAttribute(146, "Icon", Icons.Material.Filled.Edit);
                    cell.AddAttribute(147, "aria-label", "select");
                    cell.CloseComponent();
                }));
                row.CloseComponent();
            }));
            // Shown in place of rows when Items is empty, e.g. when the combined lookup returns no
            // record.
            builder.AddAttribute(148, "NoRecordsContent", (RenderFragment)(empty =>
                empty.AddMarkupContent(149, "<div class=\"text-center\">\r\n                No ballots found for the selected registrant or election.\r\n            </div>")));
            builder.AddAttribute(150, "PagerContent", (RenderFragment)(pager =>
            {
                // The pager uses its default settings and pages through the table's rows on the
                // client.
                pager.OpenComponent<MudTablePager>(151);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

    }
}
