/*
 * Shows signed-in users the roles of one chosen system in a searchable, sortable table, and offers
 * create and edit dialogs according to page permissions. On start it fetches the page's
 * permissions, sending the user to the site root when the page is not viewable, and then loads the
 * systems list. Roles load only once a system is chosen in the select, which calls LoadRoles.
 * BuildRenderTree builds the markup by hand from shared fields: _loading and _fetchingRoles drive
 * the progress indicators, SelectedSystem decides whether the table appears, _roles feeds it, and
 * _searchString filters and highlights rows. Closing a dialog without cancelling reloads the
 * selected system's roles.
 */
using SystemManagement.Application.Responses.Role;
using SystemManagement.Application.Responses.System;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

using MudBlazor;

using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using Blazored.LocalStorage;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;

namespace SystemManagement.Client.Pages.Roles
{
    [Authorize]
    [Route("/Roles")]
    public class Roles : ComponentBase
    {
        [Inject] private IHttpInterceptorManager _interceptor { get; set; } = default!;
        [Inject] private AuthStateProvider _stateProvider { get; set; } = default!;
        [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;
        [Inject] private ILocalStorageService _localStorage { get; set; } = default!;
        [Inject] private HttpClient _httpClient { get; set; } = default!;
        [Inject] private IDialogService _dialogService { get; set; } = default!;
        [Inject] private ISnackbar _snackBar { get; set; } = default!;
        /// <summary>
        /// RoleService and SystemService return responses exposing Succeeded and Data, which
        /// LoadRoles and LoadSystems read. PagePermissionsService holds the Permissions that both
        /// the redirect check and the render code read.
        /// </summary>
        [Inject] private IRoleService RoleService { get; set; } = default!;
        [Inject] private ISystemService SystemService { get; set; } = default!;
        [Inject] private IPagePermissionService PagePermissionsService { get; set; } = default!;
        [Inject] private IAuthorizationService _authorizationService { get; set; } = default!;
        [Inject] private NavigationManager _navigationManager { get; set; } = default!;

        /// <summary>
        /// Starts true because Blazor renders once while OnInitializedAsync is still awaiting, so
        /// that first render shows the progress bar and a disabled select; LoadData clears it.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// True only while LoadRoles awaits the server, and passed to the table's Loading flag, so
        /// switching systems shows the table's own indicator rather than the page-wide bar.
        /// </summary>
        private bool _fetchingRoles = false;
        /// <summary>
        /// Replaced as a whole on each load rather than edited in place, and set to an empty list
        /// on failure so the table still has items to bind.
        /// </summary>
        private List<GetRolesBySystemResponse> _roles = new();
        /// <summary>
        /// Null until a system is picked in the select; while null the table is not rendered, and
        /// LoadData skips loading roles.
        /// </summary>
        public GetAllSystemsResponse? SelectedSystem { get; set; }
        public List<GetAllSystemsResponse> Systems { get; set; } = new();
        /// <summary>
        /// Read by both the table filter and the row highlighter; an empty or whitespace-only value
        /// shows every row.
        /// </summary>
        private string _searchString = "";

        /// <summary>
        /// Filled by the reference capture at the end of BuildRenderTree, so it stays null while no
        /// system is chosen and the table is absent.
        /// </summary>
        private MudTable<GetRolesBySystemResponse> _table = null!;

        /// <summary>
        /// Permissions are fetched first, and LoadData runs after that call returns whether or not
        /// a redirect was requested.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {

            await GetPagePermissions();
            await LoadData();
        }

        private async Task GetPagePermissions()
        {
            // The awaited call's return value is not read; the check below reads Permissions from
            // the service after the await completes.
            await PagePermissionsService.GetPagePermissions("Roles");
            if (!PagePermissionsService.Permissions.PageIsViewable)
            {
                // Sends the user to the site root; forceLoad false keeps navigation inside the
                // client app and replace false adds a history entry.
                _navigationManager.NavigateTo("/", false, false);
            }
        }

        private async Task LoadData()
        {
            // Setting the flag again matters for Refresh, which calls this after the first load;
            // it disables the select and shows the bar until both loads finish.
            _loading = true;

            await LoadSystems();
            // On the first run SelectedSystem is still null, so only systems load; on Refresh the
            // previously selected object is passed back into LoadRoles to refetch its roles.
            if (SelectedSystem != null)
                await LoadRoles(SelectedSystem);

            _loading = false;
        }

        public async Task LoadSystems()
        {
            // On failure the list is reset to empty instead of keeping the previous one, so the
            // select offers no choices while a snackbar reports the error.
            var response = await SystemService.GetAll();
            if (response.Succeeded)
            {
                Systems = response.Data;
            }
            else
            {
                Systems = new();
                _snackBar.Add("Failed to load systems..", Severity.Error);
            }
        }

        public async Task LoadRoles(GetAllSystemsResponse selected)
        {
            // The choice is stored before the await, so the render Blazor makes when the select's
            // callback first yields already shows the table, with _fetchingRoles set so it appears
            // as loading.
            SelectedSystem = selected;
            _fetchingRoles = true;
            var response = await RoleService.GetBySystem(selected.Id);
            if (response.Succeeded)
            {
                _roles = response.Data;
            }
            else
            {
                _roles = new();
                _snackBar.Add("Failed to load roles", Severity.Error);
            }
            // Cleared after either branch; when this runs from the select, Refresh or a dialog,
            // Blazor re-renders after the task completes and shows the new rows or an empty table.
            _fetchingRoles = false;
        }

        /// <summary>
        /// A roleId of 0 opens the dialog for a new role, as the Create button does, while the Edit
        /// button passes the row's Id and "Update Role". The dialog also gets SelectedSystem.Id,
        /// and both buttons exist only while a system is selected.
        /// </summary>
        public async Task AddUpdate(int roleId = 0, string title = "Create Role")
        {
            var parameters = new DialogParameters<AddEditRoleDialog>();
            parameters.Add(x => x.RoleId, roleId);
            parameters.Add(x => x.Title, title);
            parameters.Add(x => x.SystemId, SelectedSystem.Id);

            // FullWidth with a Small max width stretches the dialog to that size instead of sizing
            // it to its content.
            var options = new DialogOptions()
            {
                MaxWidth = MaxWidth.Small,
                FullWidth = true,
            };
            var dialog = await _dialogService.ShowAsync<AddEditRoleDialog>("Create Role", parameters, options);
            // Awaiting Result suspends until the dialog closes; only a close that is not cancelled
            // reloads the roles, so dismissing leaves the table as it was.
            var result = await dialog.Result;
            if (!result.Canceled)
            {
                await LoadRoles(SelectedSystem);
            }
        }

        /// <summary>
        /// Sets the text that the filter and highlighter read; the search field's ValueChanged
        /// lambda in BuildRenderTree makes the same assignment inline.
        /// </summary>
        private void OnSearch(string text)
        {
            _searchString = text;
        }

        /// <summary>
        /// Bound as the table's Filter, it reads _searchString at the moment MudTable filters, so a
        /// new search applies on the next render without creating a new delegate.
        /// </summary>
        private bool FilterFunc1(GetRolesBySystemResponse role) => FilterFunc(role, _searchString);

        private bool FilterFunc(GetRolesBySystemResponse role, string searchString)
        {
            // Null, empty or whitespace-only text such as "  " keeps every row.
            if (string.IsNullOrWhiteSpace(searchString))
            {
                return true;
            }

            // Case-insensitive substring test on Name alone: searching "adm" keeps "Admin" and
            // "SysAdmin" but drops "Viewer".
            if (role.Name.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each number passed to the builder is a sequence number that Blazor's diff uses to match
        /// output between renders; keep each one fixed to its call site. Output written inside a
        /// loop reuses the same numbers for every item.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIcon>(0);
            builder.AddComponentParameter(1, "Style", "height:.75em");
            builder.AddComponentParameter(2, "Icon", Icons.Material.Filled.LockPerson);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Style", "display:inline");
            builder.AddComponentParameter(6, "Typo", Typo.h5);
            builder.AddComponentParameter(7, "GutterBottom", true);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(header => header.AddContent(9, " Roles")));
            builder.CloseComponent();

            // The page-wide bar appears only during LoadData; a system switch uses the table's
            // Loading flag instead.
            if (_loading)
            {
                builder.OpenComponent<MudProgressLinear>(10);
                builder.AddComponentParameter(11, "Color", Color.Primary);
                builder.AddComponentParameter(12, "Indeterminate", true);
                builder.AddComponentParameter(13, "Class", "my-7");
                builder.CloseComponent();
            }

            builder.OpenComponent<MudGrid>(14);
            builder.AddComponentParameter(15, "Spacing", 2);
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(17);
                grid.AddComponentParameter(18, "xs", 12);
                grid.AddComponentParameter(19, "md", 4);
                grid.AddComponentParameter(20, "lg", 4);
                grid.AddComponentParameter(21, "Class", "justify-content:flex-start");
                grid.AddAttribute(22, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudSelect<GetAllSystemsResponse>>(23);
                    // Disabling the select while _loading is set stops a system choice from
                    // starting LoadRoles in the middle of LoadData.
                    item.AddComponentParameter(24, "Disabled", _loading);
                    item.AddComponentParameter(25, "Label", "Select a System");
                    item.AddComponentParameter(26, "Variant", Variant.Outlined);
                    // Choosing a system calls LoadRoles with the chosen object; there is no
                    // two-way binding, so LoadRoles assigns SelectedSystem itself.
                    item.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<GetAllSystemsResponse>(this, LoadRoles));
                    // The select is built anew after each load, so it is handed the chosen system to show.
                    item.AddComponentParameter(40, "Value", SelectedSystem);
                    // Shows a system by its Name; the null-conditional yields null when nothing is
                    // selected, leaving the field text empty.
                    item.AddComponentParameter(41, "ToStringFunc", new Func<GetAllSystemsResponse, string>(system => system?.Name));
                    item.AddAttribute(28, "ChildContent", (RenderFragment)(select =>
                    {
                        // Adds one item per loaded system, each carrying the system object as its
                        // value; an empty Systems list after a failed load gives an empty select.
                        foreach (var system in Systems)
                        {
                            select.OpenComponent<MudSelectItem<GetAllSystemsResponse>>(29);
                            select.AddComponentParameter(30, "Value", system);
                            select.AddAttribute(31, "ChildContent", (RenderFragment)(option => option.AddContent(32, system.Name)));
                            select.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
                grid.AddMarkupContent(33, "\r\n    ");
                grid.OpenComponent<MudItem>(34);
                grid.AddComponentParameter(35, "xs", 12);
                grid.AddAttribute(36, "ChildContent", (RenderFragment)(item =>
                {
                    // The table and its toolbar exist only once a system is chosen, and that is
                    // what keeps the Create and Edit buttons from reaching AddUpdate without
                    // SelectedSystem.
                    if (SelectedSystem != null)
                    {
                        item.OpenComponent<MudTable<GetRolesBySystemResponse>>(37);
                        item.AddComponentParameter(38, "Hover", true);
                        item.AddComponentParameter(39, "Loading", _fetchingRoles);
                        item.AddComponentParameter(40, "Elevation", 25);
                        // Items is the whole role list; MudTable applies the Filter delegate and
                        // the sort labels to it and pages the result through the pager below.
                        item.AddComponentParameter(41, "Items", _roles);
                        item.AddComponentParameter(42, "Dense", true);
                        item.AddComponentParameter(43, "Striped", true);
                        item.AddComponentParameter(44, "Filter", new Func<GetRolesBySystemResponse, bool>(FilterFunc1));
                        item.AddComponentParameter(45, "ToolBarContent", (RenderFragment)(toolbar =>
                        {
                            toolbar.OpenElement(46, "div");
                            toolbar.AddAttribute(47, "class", "justify-center mud-text-align-center");
                            // Without AllowCreate the Create button is left out of the tree
                            // entirely rather than disabled.
                            if (PagePermissionsService.Permissions.AllowCreate)
                            {
                                toolbar.OpenComponent<MudButton>(48);
                                toolbar.AddComponentParameter(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(0, "Create Role")));
                                toolbar.AddComponentParameter(50, "DisableElevation", true);
                                toolbar.AddComponentParameter(51, "Variant", Variant.Filled);
                                toolbar.AddComponentParameter(52, "Color", Color.Primary);
                                toolbar.AddComponentParameter(53, "StartIcon", Icons.Material.Filled.Add);
                                toolbar.AddComponentParameter(54, "IconColor", Color.Surface);
                                toolbar.AddAttribute(55, "ChildContent", (RenderFragment)(button => button.AddContent(56, "Create")));
                                toolbar.CloseComponent();
                            }
                            toolbar.OpenComponent<MudButton>(57);
                            toolbar.AddComponentParameter(58, "Class", "ml-1");
                            toolbar.AddComponentParameter(59, "DisableElevation", true);
                            toolbar.AddComponentParameter(60, "Variant", Variant.Filled);
                            // Refresh runs LoadData, which reloads the systems list and the chosen
                            // system's roles and toggles _loading around the calls.
                            toolbar.AddComponentParameter(61, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadData));
                            toolbar.AddComponentParameter(62, "StartIcon", Icons.Material.Filled.Refresh);
                            toolbar.AddComponentParameter(63, "IconColor", Color.Surface);
                            toolbar.AddComponentParameter(64, "Color", Color.Secondary);
                            toolbar.AddAttribute(65, "ChildContent", (RenderFragment)(button => button.AddContent(66, "Refresh")));
                            toolbar.CloseComponent();
                            toolbar.CloseElement();
                            toolbar.AddMarkupContent(67, "\r\n                     ");
                            toolbar.OpenComponent<MudSpacer>(68);
                            toolbar.CloseComponent();
                            toolbar.AddMarkupContent(69, "\r\n\r\n                     ");
                            toolbar.OpenComponent<MudTextField<string>>(70);
                            toolbar.AddComponentParameter(71, "Placeholder", "Search");
                            toolbar.AddComponentParameter(72, "Adornment", Adornment.Start);
                            toolbar.AddComponentParameter(73, "AdornmentIcon", Icons.Material.Filled.Search);
                            toolbar.AddComponentParameter(74, "IconSize", Size.Medium);
                            toolbar.AddComponentParameter(75, "Class", "mt-0");
                            toolbar.AddComponentParameter(76, "Value", _searchString);
                            // Assigning through an EventCallback also re-renders the page, so the
                            // filter and highlighting update whenever the field commits a new
                            // value.
                            toolbar.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
                            toolbar.CloseComponent();
                        }));
                        item.AddComponentParameter(78, "HeaderContent", (RenderFragment)(header =>
                        {
                            header.OpenComponent<MudTh>(79);
                            header.AddAttribute(80, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudTableSortLabel<GetRolesBySystemResponse>>(81);
                                // Rows start sorted by Name ascending; Enabled can be sorted by
                                // clicking its header but has no initial direction.
                                cell.AddComponentParameter(82, "InitialDirection", SortDirection.Ascending);
                                cell.AddComponentParameter(83, "SortBy", new Func<GetRolesBySystemResponse, object>(x => x.Name));
                                cell.AddAttribute(84, "ChildContent", (RenderFragment)(label => label.AddContent(85, "Name")));
                                cell.CloseComponent();
                            }));
                            header.CloseComponent();
                            header.AddMarkupContent(86, "\r\n                     ");
                            header.OpenComponent<MudTh>(87);
                            header.AddAttribute(88, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudTableSortLabel<GetRolesBySystemResponse>>(89);
                                cell.AddComponentParameter(90, "SortBy", new Func<GetRolesBySystemResponse, object>(x => x.IsActive));
                                cell.AddAttribute(91, "ChildContent", (RenderFragment)(label => label.AddContent(92, "Enabled")));
                                cell.CloseComponent();
                            }));
                            header.CloseComponent();
                            // The Actions header and the per-row Actions cell check the same
                            // AllowEdit flag, which keeps the header and row column counts equal.
                            if (PagePermissionsService.Permissions.AllowEdit)
                            {
                                header.OpenComponent<MudTh>(93);
                                header.AddComponentParameter(94, "Style", "text-align:right");
                                header.AddAttribute(95, "ChildContent", (RenderFragment)(cell => cell.AddContent(96, "Actions")));
                                header.CloseComponent();
                            }
                        }));
                        // Called once per shown role with that role as context; each lambda
                        // captures its own context, so every Edit button opens the dialog for its
                        // own row's Id.
                        item.AddComponentParameter(97, "RowTemplate", (RenderFragment<GetRolesBySystemResponse>)(context => row =>
                        {
                            row.OpenComponent<MudTd>(98);
                            row.AddComponentParameter(99, "DataLabel", "Name");
                            row.AddAttribute(100, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudHighlighter>(101);
                                cell.AddComponentParameter(102, "Text", context.Name);
                                // Marks the current search text inside the role name.
                                cell.AddComponentParameter(103, "HighlightedText", _searchString);
                                cell.CloseComponent();
                            }));
                            row.CloseComponent();
                            row.AddMarkupContent(104, "\r\n                    ");
                            row.OpenComponent<MudTd>(105);
                            row.AddComponentParameter(106, "DataLabel", "Is Enabled");
                            row.AddAttribute(107, "ChildContent", (RenderFragment)(cell =>
                            {
                                cell.OpenComponent<MudTd>(108);
                                cell.AddComponentParameter(109, "DataLabel", "Nr");
                                // AddContent renders the bool through its text form, so the cell
                                // shows True or False.
                                cell.AddAttribute(110, "ChildContent", (RenderFragment)(inner => inner.AddContent(111, context.IsActive)));
                                cell.CloseComponent();
                            }));
                            row.CloseComponent();
                            if (PagePermissionsService.Permissions.AllowEdit)
                            {
                                row.OpenComponent<MudTd>(112);
                                row.AddComponentParameter(113, "DataLabel", "Actions");
                                row.AddComponentParameter(114, "Style", "text-align: right");
                                row.AddAttribute(115, "ChildContent", (RenderFragment)(cell =>
                                {
                                    cell.OpenComponent<MudIconButton>(116);
                                    cell.AddComponentParameter(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(context.Id, "Update Role")));
                                    cell.AddComponentParameter(118, "Variant", Variant.Filled);
                                    cell.AddComponentParameter(119, "Color", Color.Primary);
                                    cell.AddComponentParameter(120, "Size", Size.Small);
                                    cell.AddComponentParameter(121, "Icon", Icons.Material.Filled.Edit);
                                    cell.AddComponentParameter(122, "aria-label", "edit");
                                    cell.CloseComponent();
                                }));
                                row.CloseComponent();
                            }
                        }));
                        item.AddComponentParameter(123, "PagerContent", (RenderFragment)(pager =>
                        {
                            // The pager splits the filtered rows into pages using MudTable's own
                            // page size.
                            pager.OpenComponent<MudTablePager>(124);
                            pager.CloseComponent();
                        }));
                        // Stores the rendered MudTable instance in _table whenever the table is
                        // created.
                        item.AddComponentReferenceCapture(125, value => _table = (MudTable<GetRolesBySystemResponse>)value);
                        item.CloseComponent();
                    }
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
