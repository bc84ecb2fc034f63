/*
 * Lists the menu items that belong to one system chosen from a dropdown, with search, sorting,
 * paging and dialogs to create, edit and preview them. On start it loads the page permissions,
 * then the list of systems. Picking a system triggers LoadData, which fetches that system's items
 * into Data, and the table renders from Data. The render tree is built by hand: BuildRenderTree
 * lays out the header and grid, and helper methods draw the select, toolbar, header row and body
 * rows. The fields Systems, Data, SelectedSystem, _searchString and the two loading flags are
 * shared state that every render reads.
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
using SystemManagement.Application.Responses.MenuItems;
using SystemManagement.Application.Responses.System;
using SystemManagement.Client.Helpers;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.MenuItems
{
    /// <summary>
    /// Routed at "/MenuItems" and requires an authenticated user; which parts show then depends on
    /// the permissions fetched for the "Menu" page.
    /// </summary>
    [Authorize]
    [Route("/MenuItems")]
    public class MenuItems : ComponentBase
    {
        // Loading Spinner
        private bool _loading = true;

        /// <summary>
        /// True while one system's items are being fetched; it drives only the table's own loading
        /// bar, so the system select stays on screen.
        /// </summary>
        private bool _loadingMenuItems = false;

        [Inject] private IHttpInterceptorManager _interceptor { get; set; }

        [Inject] private AuthStateProvider _stateProvider { get; set; }

        [Inject] private IJSRuntime _jsRuntime { get; set; }

        [Inject] private Blazored.LocalStorage.ILocalStorageService _localStorage { get; set; }

        [Inject] private HttpClient _httpClient { get; set; }

        [Inject] private IDialogService _dialogService { get; set; }

        [Inject] private ISnackbar _snackBar { get; set; }

        [Inject] private Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService { get; set; }

        [Inject] private NavigationManager _navigationManager { get; set; }

        [Inject] private ISystemService SystemService { get; set; }

        [Inject] private IMenuItemService MenuItemService { get; set; }

        [Inject] private IPagePermissionService PagePermissionsService { get; set; }

        /// <summary>
        /// Set by the reference capture in RenderMenuItemsTable each time the table is rendered.
        /// </summary>
        MudTable<GetMenuItemsByIdResponse> _table;

        /// <summary>
        /// Starts empty so the select can iterate it before LoadSystems finishes.
        /// </summary>
        List<GetAllSystemsResponse> Systems { get; set; } = new();

        /// <summary>
        /// The table's item source, replaced as a whole on each load rather than changed in place.
        /// </summary>
        List<GetMenuItemsByIdResponse> Data { get; set; } = new();

        // Filter Parameters
        private string _searchString = "";

        /// <summary>
        /// Null until the user picks a system; RenderMenuItemsTable draws nothing while it is null.
        /// </summary>
        GetAllSystemsResponse SelectedSystem { get; set; }

        /// <summary>
        /// Blazor renders the page once when this method first yields at an await, so that render
        /// sees _loading as true and shows only the title and progress bar.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            /* Check Page Permissions */
            await GetPagePermissions();


            // Systems load after the permission check, so Permissions is set before the toolbar
            // and header can read it.
            await LoadSystems();
        }
        /// <summary>
        /// Fills PagePermissionsService.Permissions, which RenderToolBar, RenderHeader and
        /// RenderRow read later, and sends the user to the root when the page may not be viewed.
        /// </summary>
        private async Task GetPagePermissions()
        {
            await PagePermissionsService.GetPagePermissions("Menu");

            if (!PagePermissionsService.Permissions.PageIsViewable)
            {
                _navigationManager.NavigateTo("/");
            }
        }

        /// <summary>
        /// Also wired to the Refresh button, so each click reloads the system list and the page
        /// shows its progress bar while the call is pending.
        /// </summary>
        private async Task LoadSystems()
        {
            // While true, BuildRenderTree stops after the progress bar, so the select and table
            // are taken out of the page until the call returns.
            _loading = true;

            var response = await SystemService.GetAll();

            if (response.Succeeded)
            {
                Systems = response.Data;
            }
            else
            {
                // An empty list on failure keeps the select's loop from working on stale or null
                // data.
                Systems = new List<GetAllSystemsResponse>();
                _snackBar.Add("Failed to load systems..", Severity.Error);
            }

            // Cleared on both paths, so a failed call still brings back the grid.
            _loading = false;
        }

        /// <summary>
        /// Runs as the select's ValueChanged handler, and again with the current system after a
        /// dialog closes with a result.
        /// </summary>
        private async Task LoadData(GetAllSystemsResponse selected)
        {
            SelectedSystem = selected;

            // The flag is set before the await, so the table shows its loading bar while the
            // request is in flight.
            _loadingMenuItems = true;

            // Example: pick system A, then system B before A's reply arrives. When A's reply
            // lands, SelectedSystem is B, so the check below returns and keeps the loading flag
            // set until B's reply fills Data and clears it.
            var response = await MenuItemService.GetBySystem(selected.Id);
            // A later pick has taken over; its own answer fills the table.
            if (SelectedSystem != selected) return;

            // Only the reply for the current system gets this far, so Data always matches the
            // selection.
            if (response.Succeeded)
            {
                Data = response.Data;
            }
            else
            {
                // A failed load empties the table instead of leaving the previous system's items
                // under the new selection.
                Data = new List<GetMenuItemsByIdResponse>();
                _snackBar.Add("Failed to load menu items for selected system.", Severity.Error);
            }

            // Reached only by the current request; a request that returns early leaves this flag
            // to the current one.
            _loadingMenuItems = false;
        }


        /// <summary>
        /// Id 0 with the default title opens the dialog in create mode; the row Edit button passes
        /// the item's id and "Update Menu Item". SelectedSystem is always set here, because the
        /// toolbar and rows that call this are drawn only once a system is chosen.
        /// </summary>
        private async Task AddUpdate(int menuItemId = 0, string title = "Create Menu Item")
        {
            // The dialog gets the current system's id and name along with the item id and title it
            // should show.
            var parameters = new DialogParameters<AddEditMenuItemDialog>
            {
                { x => x.MenuItemId, menuItemId },
                { x => x.Title, title },
                { x => x.SystemId, SelectedSystem.Id },
                { x => x.SystemName, SelectedSystem.Name }
            };
            var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<AddEditMenuItemDialog>("Create Menu Item", parameters, options);
            var result = await dialog.Result;
            // A dialog that closes with a result reloads the items, so a saved change shows up in
            // the table; a cancel leaves Data as it is.
            if (!result.Canceled)
            {
                await LoadData(SelectedSystem);
            }
        }

        /// <summary>
        /// Opens a read-only style preview for the selected system; like AddUpdate, it is reachable
        /// only from the toolbar, which exists only while a system is selected.
        /// </summary>
        private async Task PreviewMenu()
        {
            string title = $"Preview Menu For System: {SelectedSystem.Name}";

            var parameters = new DialogParameters<PreviewMenuDialog>
            {
                { x => x.SystemId, SelectedSystem.Id },
                { x => x.Title, title }
            };



            var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<PreviewMenuDialog>(title, parameters, options);
            var result = await dialog.Result;
            // Any result other than a cancel reloads the items for the same system.
            if (!result.Canceled)
            {
                await LoadData(SelectedSystem);
            }
        }

        /// <summary>
        /// Bound as the table's Filter, so it reads the current _searchString each time the table
        /// filters its rows.
        /// </summary>
        private bool FilterFunction(GetMenuItemsByIdResponse menuItem) => Filtering(menuItem, _searchString);

        /// <summary>
        /// A row passes when any one of its five text fields contains the search text, compared
        /// case-insensitively. Example: "menu" matches a UrlPath of "/MenuItems". Null or empty
        /// fields are skipped rather than failing the Contains call.
        /// </summary>
        private bool Filtering(GetMenuItemsByIdResponse menuItem, string searchString)
        {
            // A blank or whitespace-only search keeps every row.
            if (string.IsNullOrWhiteSpace(searchString))
                return true;

            // Search by names, url path, permission and parent
            if (!string.IsNullOrEmpty(menuItem.InternalDisplayName) && menuItem.InternalDisplayName.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (!string.IsNullOrEmpty(menuItem.ExternalDisplayName) && menuItem.ExternalDisplayName.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (!string.IsNullOrEmpty(menuItem.UrlPath) && menuItem.UrlPath.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (!string.IsNullOrEmpty(menuItem.PermissionName) && menuItem.PermissionName.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else if (!string.IsNullOrEmpty(menuItem.ParentName) && menuItem.ParentName.Contains(searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Reached only when no field contains the search text.
            return false;
        }

        /// <summary>
        /// Sequence numbers in each builder are fixed per call site so Blazor's diff can match
        /// nodes between renders; the helpers open their own regions or fragments, so their local
        /// numbers starting at 0 do not clash with these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIcon>(0);
            builder.AddComponentParameter(1, "Style", "height:.75em");
            builder.AddComponentParameter(2, "Icon", Icons.Material.Filled.MenuOpen);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");
            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Style", "display:inline");
            builder.AddComponentParameter(6, "Typo", Typo.h5);
            builder.AddComponentParameter(7, "GutterBottom", true);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Menu Items")));
            builder.CloseComponent();

            // The early return leaves out the grid while _loading is set, so the select and table
            // are not drawn against a half-loaded system list.
            if (_loading)
            {
                builder.OpenComponent<MudProgressLinear>(9);
                builder.AddComponentParameter(10, "Color", Color.Primary);
                builder.AddComponentParameter(11, "Indeterminate", true);
                builder.AddComponentParameter(12, "Class", "my-7");
                builder.CloseComponent();
                return;
            }

            // Two grid items: the system select takes a third of the width on medium and larger
            // screens, and the table spans the full row below it.
            builder.OpenComponent<MudGrid>(13);
            builder.AddComponentParameter(14, "Spacing", 2);
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddComponentParameter(1, "xs", 12);
                grid.AddComponentParameter(2, "md", 4);
                grid.AddComponentParameter(3, "lg", 4);
                grid.AddComponentParameter(4, "Class", "justify-content:flex-start d-inline");
                // Method groups converted to RenderFragment run each time the grid renders, so
                // they always read the component's current fields.
                grid.AddComponentParameter(5, "ChildContent", (RenderFragment)RenderSystemSelect);
                grid.CloseComponent();
                grid.AddMarkupContent(6, "\r\n\r\n        ");
                grid.OpenComponent<MudItem>(7);
                grid.AddComponentParameter(8, "xs", 12);
                grid.AddComponentParameter(9, "ChildContent", (RenderFragment)RenderMenuItemsTable);
                grid.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The select binds whole GetAllSystemsResponse objects as values, so the chosen object
        /// itself is passed to LoadData and later compared by reference there.
        /// </summary>
        private void RenderSystemSelect(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<GetAllSystemsResponse>>(0);
            builder.AddComponentParameter(1, "Disabled", _loading);
            builder.AddComponentParameter(2, "Label", "Select a System");
            builder.AddComponentParameter(3, "Variant", Variant.Outlined);
            // Creating the callback with this as receiver makes the component render again once
            // LoadData's task completes.
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<GetAllSystemsResponse>(this, LoadData));
            // The select is built anew after each load, so it is handed the chosen system to show.
            builder.AddComponentParameter(6, "Value", SelectedSystem);
            // The ?. lets the select show nothing when SelectedSystem is still null.
            builder.AddComponentParameter(7, "ToStringFunc", new Func<GetAllSystemsResponse, string>(system => system?.Name));
            builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(items =>
            {
                // One option per loaded system, labelled with its Name; an empty Systems list
                // gives an empty dropdown.
                foreach (var system in Systems)
                {
                    items.OpenComponent<MudSelectItem<GetAllSystemsResponse>>(0);
                    items.AddComponentParameter(1, "Value", system);
                    items.AddComponentParameter(2, "ChildContent", (RenderFragment)(item => item.AddContent(0, system.Name)));
                    items.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds the paged table over Data with filtering, sorting, a toolbar and row templates,
        /// but only after a system has been chosen.
        /// </summary>
        private void RenderMenuItemsTable(RenderTreeBuilder builder)
        {
            // Nothing is drawn before a choice, so the toolbar actions that use SelectedSystem
            // can't run with a null system.
            if (SelectedSystem == null)
                return;

            builder.OpenComponent<MudTable<GetMenuItemsByIdResponse>>(0);
            builder.AddComponentParameter(1, "Hover", true);
            builder.AddComponentParameter(2, "Loading", _loadingMenuItems);
            builder.AddComponentParameter(3, "RowsPerPage", 25);
            // Data is passed by reference, and the table pages and sorts it on the client, 25 rows
            // per page.
            builder.AddComponentParameter(4, "Items", Data);
            builder.AddComponentParameter(5, "Dense", true);
            builder.AddComponentParameter(6, "Striped", true);
            // The table runs each row of Data through FilterFunction before paging.
            builder.AddComponentParameter(7, "Filter", new Func<GetMenuItemsByIdResponse, bool>(FilterFunction));
            builder.AddComponentParameter(8, "ToolBarContent", (RenderFragment)RenderToolBar);
            builder.AddComponentParameter(9, "HeaderContent", (RenderFragment)RenderHeader);
            builder.AddComponentParameter(10, "RowTemplate", (RenderFragment<GetMenuItemsByIdResponse>)RenderRow);
            builder.AddComponentParameter(11, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(0);
                pager.CloseComponent();
            }));
            // Stores the live table instance in _table on each render.
            builder.AddComponentReferenceCapture(12, table => _table = (MudTable<GetMenuItemsByIdResponse>)table);
            builder.CloseComponent();
        }

        /// <summary>
        /// Left side holds the action buttons and right side the search box, pushed apart by the
        /// spacer.
        /// </summary>
        private void RenderToolBar(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "justify-center mud-text-align-center");
            // The Create button appears only when the page permissions allow creating.
            if (PagePermissionsService.Permissions.AllowCreate)
            {
                RenderToolBarButton(builder, 2, null, Color.Primary, Icons.Material.Filled.Add, () => AddUpdate(0, "Create Menu Item"), "Create");
            }
            // Refresh and Preview are shown to anyone who can view the page.
            RenderToolBarButton(builder, 3, "ml-1", Color.Secondary, Icons.Material.Filled.Refresh, LoadSystems, "Refresh");
            builder.AddMarkupContent(4, "\r\n                            ");
            RenderToolBarButton(builder, 5, null, Color.Secondary, Icons.Material.Filled.Preview, PreviewMenu, "Preview");
            builder.CloseElement();
            builder.AddMarkupContent(6, "\r\n                         ");
            builder.OpenComponent<MudSpacer>(7);
            builder.CloseComponent();
            builder.AddMarkupContent(8, "\r\n\r\n                         ");
            builder.OpenComponent<MudTextField<string>>(9);
            builder.AddComponentParameter(10, "Placeholder", "Search");
            builder.AddComponentParameter(11, "Adornment", Adornment.Start);
            builder.AddComponentParameter(12, "AdornmentIcon", Icons.Material.Filled.Search);
            builder.AddComponentParameter(13, "IconSize", Size.Medium);
            builder.AddComponentParameter(14, "Class", "mt-0");
            builder.AddComponentParameter(15, "Value", _searchString);
            // Assigning through an EventCallback made with this triggers a re-render, so the
            // filter and every highlighter pick up the new text.
            builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _searchString = value));
            builder.CloseComponent();
        }

        /// <summary>
        /// Draws one filled MudButton inside its own region so callers can place several buttons
        /// under distinct sequence numbers; a null cssClass omits the Class parameter.
        /// </summary>
        private void RenderToolBarButton(RenderTreeBuilder builder, int sequence, string cssClass, Color color, string icon, Func<Task> onClick, string text)
        {
            // The region gives the button's inner numbers 0 to 8 their own scope under the
            // caller's sequence.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudButton>(0);
            if (cssClass != null)
            {
                builder.AddComponentParameter(1, "Class", cssClass);
            }
            builder.AddComponentParameter(2, "DisableElevation", true);
            builder.AddComponentParameter(3, "Variant", Variant.Filled);
            // Wrapping the Func<Task> this way makes the component render again after the click's
            // task finishes.
            builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddComponentParameter(5, "StartIcon", icon);
            builder.AddComponentParameter(6, "IconColor", Color.Surface);
            builder.AddComponentParameter(7, "Color", color);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Column order here must match the cell order in RenderRow so headers sit over the right
        /// cells.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            // Only the parent column starts sorted ascending; the others sort when their header is
            // clicked.
            RenderSortHeader(builder, 0, x => x.ParentName, "Parent External Name", true);
            RenderSortHeader(builder, 1, x => x.ExternalDisplayName, "External Name", false);
            RenderSortHeader(builder, 2, x => x.InternalDisplayName, "Internal Name", false);
            RenderSortHeader(builder, 3, x => x.PermissionName, "Permission", false);
            RenderSortHeader(builder, 4, x => x.UrlPath, "Url Path", false);
            // The Actions header follows the same AllowEdit check as the Edit cell in RenderRow,
            // so both have the same number of columns.
            if (PagePermissionsService.Permissions.AllowEdit)
            {
                builder.OpenComponent<MudTh>(5);
                builder.AddComponentParameter(6, "Style", "text-align:right");
                builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(header => header.AddContent(0, "Actions")));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Each sort key is a field of the row object, so sorting uses that field's natural order,
        /// and a null field sorts like any other null.
        /// </summary>
        private static void RenderSortHeader(RenderTreeBuilder builder, int sequence, Func<GetMenuItemsByIdResponse, object> sortBy, string text, bool sortInitially)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(header =>
            {
                header.OpenComponent<MudTableSortLabel<GetMenuItemsByIdResponse>>(0);
                if (sortInitially)
                {
                    // InitialDirection is set only for the column marked to sort first, so the
                    // table opens ordered by that column.
                    header.AddComponentParameter(1, "InitialDirection", SortDirection.Ascending);
                }
                header.AddComponentParameter(2, "SortBy", sortBy);
                header.AddComponentParameter(3, "ChildContent", (RenderFragment)(sortLabel => sortLabel.AddContent(0, text)));
                header.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns a fragment per row that closes over menuItem, so each row's cells and Edit
        /// button refer to their own item.
        /// </summary>
        private RenderFragment RenderRow(GetMenuItemsByIdResponse menuItem) => builder =>
        {
            RenderHighlightedCell(builder, 0, "Parent External Name", menuItem.ParentName);

            builder.OpenComponent<MudTd>(1);
            builder.AddComponentParameter(2, "DataLabel", "External Name");
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudIcon>(0);
                // The item's Icon value passes through IconHelper.GetFilledIcons before the
                // MudIcon draws it beside the external name.
                cell.AddComponentParameter(1, "Icon", IconHelper.GetFilledIcons(menuItem.Icon));
                cell.AddComponentParameter(2, "Size", Size.Small);
                cell.CloseComponent();
                cell.AddMarkupContent(3, "\r\n                            ");
                cell.OpenComponent<MudHighlighter>(4);
                cell.AddComponentParameter(5, "Text", menuItem.ExternalDisplayName);
                cell.AddComponentParameter(6, "HighlightedText", _searchString);
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            RenderHighlightedCell(builder, 4, "Internal Name", menuItem.InternalDisplayName);
            RenderHighlightedCell(builder, 5, "Permission", menuItem.PermissionName);
            RenderHighlightedCell(builder, 6, "Url Path", menuItem.UrlPath);

            // The Edit button cell exists only with edit permission, matching the header.
            if (PagePermissionsService.Permissions.AllowEdit)
            {
                builder.OpenComponent<MudTd>(7);
                builder.AddComponentParameter(8, "DataLabel", "Actions");
                builder.AddComponentParameter(9, "Style", "text-align: right");
                builder.AddComponentParameter(10, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenComponent<MudIconButton>(0);
                    // Edit opens the shared dialog with this row's id, and a result from it
                    // reloads the current system's items.
                    cell.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(menuItem.Id, "Update Menu Item")));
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
        /// Draws one cell that highlights where the current search text occurs in its value, inside
        /// its own region under the caller's sequence number.
        /// </summary>
        private void RenderHighlightedCell(RenderTreeBuilder builder, int sequence, string dataLabel, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddComponentParameter(1, "DataLabel", dataLabel);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudHighlighter>(0);
                cell.AddComponentParameter(1, "Text", text);
                // Reading _searchString at render time means the highlights follow each change to
                // the search box.
                cell.AddComponentParameter(2, "HighlightedText", _searchString);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
