/*
 * Blazor page that lists internal users in a server-paged MudTable and hides or offers actions
 * according to the "Users" page permissions. On initialization it loads those permissions and
 * sends the user to the site root if the page is not viewable. The table calls ServerReload
 * whenever it needs data. LoadData turns the table's page, size and sort label into a
 * GetAllInternalUsersQuery, adds the current search string, and stores the result in fields that
 * ServerReload hands back. OnSearch shares _searchString with LoadData and with the cell
 * highlighters. It also needs the _table reference that the render tree captures. The render
 * methods build the toolbar, sortable headers and rows by hand, and the Create button and the
 * Actions column appear only when the permissions allow them.
 */
using SystemManagement.Application.Features.InternalUser.Queries;
using SystemManagement.Application.Responses.InternalUser;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.Shared.Wrapper;
using MudBlazor;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using IInternalAccountService = SystemManagement.ClientInfrastructure.Services.Interfaces.IInternalAccountService;
using IPagePermissionService= SystemManagement.ClientInfrastructure.Services.Interfaces.IPagePermissionService;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;

namespace SystemManagement.Client.Pages.InternalUsers;

[Authorize]
[Route("/Users")]
public class Users : ComponentBase
{
    [Inject] private IInternalAccountService InternalAccountService {get;set;}    
    
    [Inject] private IPagePermissionService PagePermissionsService {get;set;}    

    [Inject] private IHttpInterceptorManager _interceptor {get;set;}

    [Inject] private AuthStateProvider _stateProvider {get;set;}

    [Inject] private IJSRuntime _jsRuntime {get;set;}

    [Inject] private ILocalStorageService _localStorage {get;set;}

    [Inject] private HttpClient _httpClient {get;set;}

    [Inject] private IDialogService _dialogService {get;set;}

    [Inject] private ISnackbar _snackBar {get;set;}

    [Inject] private IAuthorizationService _authorizationService {get;set;}

    [Inject] private NavigationManager _navigationManager {get;set;}

    /// <summary>
    /// Awaiting permissions here lets the page render again once they arrive, so the toolbar,
    /// header and rows read the loaded Permissions object.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await GetPagePermissions();
    }

    private async Task GetPagePermissions()
    {
        // After this await, PagePermissionsService.Permissions holds the rights for the "Users"
        // page, and the check below and every render method rely on them.
        await PagePermissionsService.GetPagePermissions("Users");
        if (!PagePermissionsService.Permissions.PageIsViewable)
        {
            // forceLoad and replace are both false, so this is an in-app navigation that adds a
            // normal history entry.
            _navigationManager.NavigateTo("/", false, false);
        }
    }
    
    /// <summary>
    /// These fields are written only by a successful LoadData; after a failed request they keep the
    /// previous page's values, and ServerReload returns those again.
    /// </summary>
    private IEnumerable<GetAllInternalUsersPagedResponse> _pagedData;
    private MudTable<GetAllInternalUsersPagedResponse> _table;
    private int _totalItems;
    private int _currentPage;
    private string _searchString = "";

    /// <summary>
    /// MudTable invokes this through the ServerData delegate on first load, paging, sorting and
    /// ReloadServerData. It reports the totals and items that LoadData just stored.
    /// </summary>
    private async Task<TableData<GetAllInternalUsersPagedResponse>> ServerReload(TableState state)
    {
        await LoadData(state.Page, state.PageSize, state);
        return new TableData<GetAllInternalUsersPagedResponse> {TotalItems = _totalItems, Items = _pagedData};
    }

    private async Task LoadData(int pageNumber, int pageSize, TableState state)
    {
        // The ordering stays null when no column is sorted. Sorting by "FirstName" gives
        // "FirstName Ascending", and a label with SortDirection.None gives just "FirstName".
        string[] orderings = null;
        if (!string.IsNullOrEmpty(state.SortLabel))
        {
            orderings = state.SortDirection != SortDirection.None
                ? new[] {$"{state.SortLabel} {state.SortDirection}"}
                : new[] {$"{state.SortLabel}"};
        }

        // TableState.Page is zero-based, so the pager's first page (0) is requested as page 1.
        var request = new GetAllInternalUsersQuery(pageNumber + 1, pageSize, _searchString, orderings);
        PaginatedResult<GetAllInternalUsersPagedResponse> response = await InternalAccountService.GetUsers(request);
        if (response.Succeeded)
        {
            _totalItems = response.TotalCount;
            _currentPage = response.CurrentPage;
            _pagedData = response.Data;
        }
        else
        {
            // Each failure message becomes its own error snackbar, and the table keeps showing the
            // last data that loaded.
            foreach (var message in response.Messages)
            {
                _snackBar.Add(message, Severity.Error);
            }
        }
    }
    
    /// <summary>
    /// The search field calls this with its new text. The Refresh button calls it with an empty
    /// string, so refreshing also replaces any typed filter.
    /// </summary>
    private void OnSearch(string text)
    {
        _searchString = text;
        // _table is only set once the table has rendered and captured its reference, so this must
        // not run before the first render. A new search starts on the first page: moving the pager
        // there reloads the data; paging and sorting within one search keep the pager's page.
        if (_table.CurrentPage > 0) _table.NavigateTo(0);
        else _table.ReloadServerData();
    }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders. Nested
    /// RenderFragments get their own builder, which is why their numbering restarts at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddAttribute(1, "Style", "height:.75em");
        builder.AddAttribute(2, "Icon", Icons.Material.Filled.Person);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<MudText>(4);
        builder.AddAttribute(5, "Style", "display:inline");
        builder.AddAttribute(6, "Typo", Typo.h5);
        builder.AddAttribute(7, "GutterBottom", true);
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(title => title.AddContent(0, " Users")));
        builder.CloseComponent();

        builder.OpenComponent<MudGrid>(9);
        builder.AddAttribute(10, "Justify", Justify.Center);
        builder.AddAttribute(11, "Spacing", 2);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(0);
            grid.AddAttribute(1, "xs", 12);
            // RenderTable is passed as a method group, so the table is built inside the grid
            // item's own fragment.
            grid.AddAttribute(2, "ChildContent", (RenderFragment)RenderTable);
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<GetAllInternalUsersPagedResponse>>(0);
        builder.AddAttribute(1, "Hover", true);
        builder.AddAttribute(2, "Elevation", 25);
        // The table's cancellation token is discarded; ServerReload receives only the TableState.
        builder.AddAttribute(3, "ServerData", new Func<TableState, CancellationToken, Task<TableData<GetAllInternalUsersPagedResponse>>>((state, _) => ServerReload(state)));
        builder.AddAttribute(4, "Dense", true);
        builder.AddAttribute(5, "Bordered", true);
        builder.AddAttribute(6, "ToolBarContent", (RenderFragment)RenderToolBar);
        builder.AddAttribute(7, "HeaderContent", (RenderFragment)RenderHeader);
        // RowTemplate maps each user to a fragment, and RenderRow fills that row's builder with
        // the user's cells.
        builder.AddAttribute(8, "RowTemplate", (RenderFragment<GetAllInternalUsersPagedResponse>)(user => row => RenderRow(row, user)));
        builder.AddAttribute(9, "PagerContent", (RenderFragment)(pager =>
        {
            pager.OpenComponent<MudTablePager>(0);
            pager.CloseComponent();
        }));
        // The reference is assigned only after the table renders, and OnSearch needs it to page or
        // reload the table.
        builder.AddComponentReferenceCapture(10, table => _table = (MudTable<GetAllInternalUsersPagedResponse>)table);
        builder.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "justify-center mud-text-align-center");
        // When AllowCreate is false, sequences 2 to 10 are skipped. The Refresh button still uses
        // 11 onward, so every position keeps a stable number.
        if (PagePermissionsService.Permissions.AllowCreate)
        {
            builder.OpenComponent<MudButton>(2);
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationManager.NavigateTo("/Users/Add", false, false)));
            builder.AddAttribute(4, "DisableElevation", true);
            builder.AddAttribute(5, "Class", "mr-1");
            builder.AddAttribute(6, "Variant", Variant.Filled);
            builder.AddAttribute(7, "Color", Color.Primary);
            builder.AddAttribute(8, "StartIcon", Icons.Material.Filled.Add);
            builder.AddAttribute(9, "IconColor", Color.Surface);
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Create")));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudButton>(11);
        builder.AddAttribute(12, "Class", "ml-1");
        builder.AddAttribute(13, "DisableElevation", true);
        builder.AddAttribute(14, "Variant", Variant.Filled);
        builder.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnSearch("")));
        builder.AddAttribute(16, "StartIcon", Icons.Material.Filled.Refresh);
        builder.AddAttribute(17, "IconColor", Color.Surface);
        builder.AddAttribute(18, "Color", Color.Secondary);
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Refresh")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<MudSpacer>(20);
        builder.CloseComponent();

        // The text field's changes go through OnSearch, which stores the text and reloads from the
        // first page.
        builder.OpenComponent<MudTextField<string>>(21);
        builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, s => OnSearch(s)));
        builder.AddAttribute(23, "Placeholder", "Search");
        builder.AddAttribute(24, "Adornment", Adornment.Start);
        builder.AddAttribute(25, "AdornmentIcon", Icons.Material.Filled.Search);
        builder.AddAttribute(26, "IconSize", Size.Medium);
        builder.AddAttribute(27, "Class", "mt-0");
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        // Each sort label is the exact string LoadData sends as an ordering. For example, the
        // "Email" column sorts by "Login", and only First Name starts sorted ascending.
        RenderSortableHeader(builder, 0, "FirstName", "First Name", SortDirection.Ascending);
        RenderSortableHeader(builder, 1, "LastName", "Last Name");
        RenderSortableHeader(builder, 2, "Login", "Email");
        RenderSortableHeader(builder, 3, "IsAccountDisabled", "Account Disabled");
        RenderSortableHeader(builder, 4, "IsPasswordExpired", "Password Expired");
        RenderSortableHeader(builder, 5, "IsMfaEnabled", "Mfa Enabled");
        // This header matches the Actions cell in RenderRow. Both check AllowEdit so that header
        // and row column counts stay equal.
        if (PagePermissionsService.Permissions.AllowEdit)
        {
            builder.OpenComponent<MudTh>(6);
            builder.AddAttribute(7, "Style", "text-align:right");
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Actions")));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// OpenRegion gives each call its own sequence space. The inner numbers 0 to 3 can then repeat
    /// across the six header calls without clashing.
    /// </summary>
    private static void RenderSortableHeader(RenderTreeBuilder builder, int sequence, string sortLabel, string title, SortDirection? initialDirection = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTh>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(header =>
        {
            header.OpenComponent<MudTableSortLabel<GetAllInternalUsersPagedResponse>>(0);
            // InitialDirection is added only when a value is given, so the other columns keep the
            // sort label's default.
            if (initialDirection.HasValue)
            {
                header.AddAttribute(1, "InitialDirection", initialDirection.Value);
            }
            header.AddAttribute(2, "SortLabel", sortLabel);
            header.AddAttribute(3, "ChildContent", (RenderFragment)(text => text.AddContent(0, title)));
            header.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void RenderRow(RenderTreeBuilder builder, GetAllInternalUsersPagedResponse user)
    {
        // Cells are emitted in the same order as the headers in RenderHeader, so each value lines
        // up under its column title.
        RenderHighlightedCell(builder, 0, "First Name", user.FirstName);
        RenderHighlightedCell(builder, 1, "Last Name", user.LastName);
        RenderHighlightedCell(builder, 2, "Email", user.Email);
        RenderCheckBoxCell(builder, 3, "Account Disabled", user.IsAccountDisabled);
        RenderCheckBoxCell(builder, 4, "Password Expired", user.IsPasswordExpired);
        RenderCheckBoxCell(builder, 5, "Mfa Enabled", user.IsMfaEnabled);
        if (PagePermissionsService.Permissions.AllowEdit)
        {
            builder.OpenComponent<MudTd>(6);
            builder.AddAttribute(7, "DataLabel", "Actions");
            builder.AddAttribute(8, "Style", "text-align: right");
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudIconButton>(0);
                // The lambda captures this row's user, so each edit button navigates to that
                // user's own /Users/{Id} page.
                cell.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _navigationManager.NavigateTo($"/Users/{user.Id}", false)));
                cell.AddAttribute(2, "Variant", Variant.Filled);
                cell.AddAttribute(3, "Color", Color.Primary);
                cell.AddAttribute(4, "Size", Size.Small);
                cell.AddAttribute(5, "Icon", Icons.Material.Filled.Edit);
                cell.AddAttribute(6, "aria-label", "edit");
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// _searchString is read when the row renders, so after a search reloads the table, matches of
    /// the new text are highlighted in these cells.
    /// </summary>
    private void RenderHighlightedCell(RenderTreeBuilder builder, int sequence, string dataLabel, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTd>(0);
        builder.AddAttribute(1, "DataLabel", dataLabel);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudHighlighter>(0);
            cell.AddAttribute(1, "Text", text);
            cell.AddAttribute(2, "HighlightedText", _searchString);
            cell.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The checkbox is both read-only and disabled, so it only displays the boolean and cannot be
    /// toggled from the list.
    /// </summary>
    private static void RenderCheckBoxCell(RenderTreeBuilder builder, int sequence, string dataLabel, bool value)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudTd>(0);
        builder.AddAttribute(1, "DataLabel", dataLabel);
        builder.AddAttribute(2, "Style", "text-align:center");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(cell =>
        {
            cell.OpenComponent<MudCheckBox<bool>>(0);
            cell.AddAttribute(1, "ReadOnly", true);
            cell.AddAttribute(2, "Disabled", true);
            cell.AddAttribute(3, "Value", value);
            cell.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
