/*
 * A routed Blazor page lets a user pick a system from a list and then view and edit that system's
 * value categories in a sortable, paged MudBlazor table. On start it fetches page permissions,
 * then loads the systems. Choosing a system runs LoadCategories, which stores the choice and
 * fetches its categories. Closing the add/edit dialog without cancelling reloads them. The markup
 * is built by hand in BuildRenderTree and its helper methods, which read shared fields (_loading,
 * _fetchingCategories, SelectedSystem, Systems, Categories) and the permission flags held by
 * PagePermissionsService to decide what appears.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using MudBlazor;
using SystemManagement.Application.Extensions;
using SystemManagement.Application.Responses.System;
using SystemManagement.Application.Responses.ValueCategories;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using static System.Net.WebRequestMethods;
using FluentValidation.Validators;

namespace SystemManagement.Client.Pages.ValueCategories
{
    [Authorize]
    [Route("/ValueCategories")]
    public class ValueCategories : ComponentBase
    {
        [Inject] public ISystemService SystemService { get; set; }
        [Inject] public IValueCategoryService ValueCategoryService { get; set; }
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }

        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private AuthStateProvider _stateProvider { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ILocalStorageService _localStorage { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }

        /// <summary>
        /// True only while LoadCategories awaits the service; the category table shows it as its
        /// Loading state.
        /// </summary>
        private bool _fetchingCategories;
        /// <summary>
        /// Starts true, so renders that happen while OnInitializedAsync is still awaiting show the
        /// progress bar rather than the grid.
        /// </summary>
        private bool _loading = true;

        private List<GetAllSystemsResponse> Systems { get; set; } = new();
        private List<GetValueCategoriesResponse> Categories { get; set; } = new();
        /// <summary>
        /// Starts as a fresh instance instead of null; _isSystemSelected treats an Id of 0 like
        /// null, so this placeholder counts as no selection.
        /// </summary>
        private GetAllSystemsResponse SelectedSystem { get; set; } = new();

        /// <summary>
        /// An Id of 0 marks "nothing chosen". It hides the category table and stops Refresh from
        /// fetching categories.
        /// </summary>
        private bool _isSystemSelected =>
            (SelectedSystem != null && SelectedSystem.Id != 0);


        /// <summary>
        /// Order matters: the toolbar, header and row builders read
        /// PagePermissionsService.Permissions, which is filled in here first. The grid cannot
        /// render before then, because _loading stays true until LoadData ends.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await GetPagePermissions();
            await LoadData();
        }

        /// <summary>
        /// The service fetches the rights for the "Value Categories" page and keeps them in its
        /// Permissions property. If the page is not viewable, the user is sent to the root path by
        /// client-side navigation without forcing a reload.
        /// </summary>
        private async Task GetPagePermissions()
        {
            await PagePermissionsService.GetPagePermissions("Value Categories");
            if (!PagePermissionsService.Permissions.PageIsViewable)
                _navigationManager.NavigateTo("/", false, false);
        }

        /// <summary>
        /// On failure the system list is emptied, so the select offers no options, and a snackbar
        /// reports the error; _loading goes false in either case.
        /// </summary>
        private async Task LoadData()
        {
            _loading = true;

            var response = await SystemService.GetAll();
            if (response.Succeeded)
            {
                Systems = response.Data;
            }
            else
            {
                Systems = [];
                _snackBar.Add("Failed to load systems.", Severity.Error);
            }

            _loading = false;
        }

        /// <summary>
        /// Serves as the select's ValueChanged callback, so the new choice is stored before the
        /// fetch starts. For example, picking a system with Id 5 shows the table with Loading on,
        /// calls GetBySystemId(5), and then fills Categories or clears it and reports the failure.
        /// </summary>
        private async Task LoadCategories(GetAllSystemsResponse selected)
        {
            SelectedSystem = selected;
            _fetchingCategories = true;

            var response = await ValueCategoryService.GetBySystemId(selected.Id);

            if (response.Succeeded)
            {
                Categories = response.Data;
            }
            else
            {
                Categories = new();
                _snackBar.Add("Failed to load categories.", Severity.Error);
            }

            _fetchingCategories = false;
        }

        /// <summary>
        /// A categoryId of 0 opens the dialog in create mode, and any other value opens it as an
        /// update of that category. Either way the dialog gets the current system's Id.
        /// </summary>
        private async Task AddUpdate(int categoryId = 0)
        {
            string title = "Update Category";

            if (categoryId == 0)
                title = "Create Category";

            var parameters = new DialogParameters<AddEditValueCategoryDialog>
            {
                { parm => parm.Title, title },
                { parm => parm.SystemId, SelectedSystem.Id },
                { parm => parm.CategoryId, categoryId }
            };

            var options = new DialogOptions
            {
                MaxWidth = MaxWidth.Large,
                FullWidth = true
            };

            // Waiting on dialog.Result holds this method until the dialog closes.
            var dialog = await _dialogService.ShowAsync<AddEditValueCategoryDialog>(title, parameters, options);

            var result = await dialog.Result;

            // Only a confirmed dialog triggers a reload; a cancelled one leaves the table as it
            // was.
            if (!result.Canceled)
                await LoadCategories(SelectedSystem);
        }

        /// <summary>
        /// Reloads the system list and then, if a system was chosen, the categories for that same
        /// SelectedSystem. SelectedSystem keeps its earlier instance even though Systems is
        /// replaced.
        /// </summary>
        private async Task Refresh()
        {
            _loading = true;
            await LoadData();
            if (_isSystemSelected)
                await LoadCategories(SelectedSystem);
            _loading = false;
        }

        /// <summary>
        /// Sequence numbers are fixed constants per source position, so Blazor's diffing can match
        /// frames between renders. Nested fragments get their own builder and may reuse low
        /// numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudIcon>(0);
            builder.AddComponentParameter(1, "Style", "height:.75em");
            builder.AddComponentParameter(2, "Icon", Icons.Material.Filled.Hardware);
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n");

            builder.OpenComponent<MudText>(4);
            builder.AddComponentParameter(5, "Style", "display:inline");
            builder.AddComponentParameter(6, "Typo", Typo.h5);
            builder.AddComponentParameter(7, "GutterBottom", true);
            builder.AddComponentParameter(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, "Value Categories")));
            builder.CloseComponent();

            // Returning here builds only the heading and the progress bar, so none of the grid
            // helpers run while data is loading.
            if (_loading)
            {
                builder.OpenComponent<MudProgressLinear>(10);
                builder.AddComponentParameter(11, "Color", Color.Primary);
                builder.AddComponentParameter(12, "Indeterminate", true);
                builder.AddComponentParameter(13, "Class", "my-7");
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudGrid>(14);
            builder.AddComponentParameter(15, "Spacing", 2);
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)BuildGridContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds two grid items. The first holds the system select, full width on extra-small
        /// screens and a third of the width from md upward. The second is full width and holds the
        /// table.
        /// </summary>
        private void BuildGridContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudItem>(17);
            builder.AddComponentParameter(18, "xs", 12);
            builder.AddComponentParameter(19, "md", 4);
            builder.AddComponentParameter(20, "lg", 4);
            builder.AddComponentParameter(21, "Class", "justify-content:flex-start");
            builder.AddComponentParameter(22, "ChildContent", (RenderFragment)BuildSystemSelect);
            builder.CloseComponent();
            builder.AddMarkupContent(33, "\r\n\r\n        ");

            builder.OpenComponent<MudItem>(34);
            builder.AddComponentParameter(35, "xs", 12);
            // The check sits inside the fragment, so it is evaluated again each time the fragment
            // renders, and the table appears once a system is chosen.
            builder.AddComponentParameter(36, "ChildContent", (RenderFragment)(item =>
            {
                if (_isSystemSelected)
                    BuildCategoryTable(item);
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a select whose items are the system objects themselves. ToStringFunc supplies the
        /// shown text, and the null-conditional returns null for a null value.
        /// </summary>
        private void BuildSystemSelect(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSelect<GetAllSystemsResponse>>(23);
            builder.AddComponentParameter(24, "Disabled", _loading);
            builder.AddComponentParameter(25, "Label", "Select a system");
            builder.AddComponentParameter(26, "Variant", Variant.Outlined);
            // Creating the callback with this as receiver makes the component re-render after
            // LoadCategories completes.
            builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<GetAllSystemsResponse>(this, LoadCategories));
            // The select is built anew after each load, so it is handed the chosen system to show.
            builder.AddComponentParameter(40, "Value", SelectedSystem);
            builder.AddComponentParameter(41, "ToStringFunc", new Func<GetAllSystemsResponse, string>(system => system?.Name));
            builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(options =>
            {
                // Adds one option per loaded system, labelled with its Name; an empty list gives
                // no options.
                foreach (var system in Systems)
                {
                    options.OpenComponent<MudSelectItem<GetAllSystemsResponse>>(29);
                    options.AddComponentParameter(30, "Value", system);
                    options.AddComponentParameter(31, "ChildContent", (RenderFragment)(label => label.AddContent(32, system.Name)));
                    options.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The table is bound to Categories, shows _fetchingCategories as its Loading state, and
        /// has a pager under it. Toolbar, header and row content come from the helpers below.
        /// </summary>
        private void BuildCategoryTable(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTable<GetValueCategoriesResponse>>(37);
            builder.AddComponentParameter(38, "Hover", true);
            builder.AddComponentParameter(39, "Loading", _fetchingCategories);
            builder.AddComponentParameter(40, "Elevation", 25);
            builder.AddComponentParameter(41, "Items", Categories);
            builder.AddComponentParameter(42, "Dense", true);
            builder.AddComponentParameter(43, "Striped", true);
            builder.AddComponentParameter(44, "ToolBarContent", (RenderFragment)BuildToolBar);
            builder.AddComponentParameter(68, "HeaderContent", (RenderFragment)BuildHeader);
            // RowTemplate is a RenderFragment<T>. The table calls it once per category, and the
            // returned fragment passes that item to BuildRow.
            builder.AddComponentParameter(101, "RowTemplate", (RenderFragment<GetValueCategoriesResponse>)(context => row => BuildRow(row, context)));
            builder.AddComponentParameter(139, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(140);
                pager.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The Create button appears only when AllowCreate is set, and the Refresh button is always
        /// added. A spacer follows the button group.
        /// </summary>
        private void BuildToolBar(RenderTreeBuilder builder)
        {
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "justify-center mud-text-align-center");

            if (PagePermissionsService.Permissions.AllowCreate)
            {
                builder.OpenComponent<MudButton>(47);
                // Passing 0 opens the dialog in create mode.
                builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(0)));
                builder.AddComponentParameter(49, "DisableElevation", true);
                builder.AddComponentParameter(50, "Variant", Variant.Filled);
                builder.AddComponentParameter(51, "Color", Color.Primary);
                builder.AddComponentParameter(52, "StartIcon", Icons.Material.Filled.Add);
                builder.AddComponentParameter(53, "IconColor", Color.Surface);
                builder.AddComponentParameter(54, "ChildContent", (RenderFragment)(label => label.AddContent(55, "Create")));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudButton>(56);
            builder.AddComponentParameter(57, "DisableElevation", true);
            builder.AddComponentParameter(58, "Variant", Variant.Filled);
            builder.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Refresh));
            builder.AddComponentParameter(60, "Class", "ml-2");
            builder.AddComponentParameter(61, "StartIcon", Icons.Material.Filled.Refresh);
            builder.AddComponentParameter(62, "IconColor", Color.Surface);
            builder.AddComponentParameter(63, "Color", Color.Secondary);
            builder.AddComponentParameter(64, "ChildContent", (RenderFragment)(label => label.AddContent(65, "Refresh")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.AddMarkupContent(66, "\r\n                         ");
            builder.OpenComponent<MudSpacer>(67);
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds four sortable columns, with External Name starting in ascending order. The
        /// Actions header is added under the same AllowEdit check that adds the edit cell in
        /// BuildRow, so header and row column counts match.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            AddSortableHeader(builder, 69, "External Name", x => x.ExternalName, SortDirection.Ascending);
            builder.AddMarkupContent(76, "\r\n                         ");
            AddSortableHeader(builder, 77, "Internal Name", x => x.InternalName);
            builder.AddMarkupContent(83, "\r\n                         ");
            AddSortableHeader(builder, 84, "Type", x => x.ValueTypeText);
            builder.AddMarkupContent(90, "\r\n                         ");
            // Sorting uses the boolean IsEnabled, boxed to object, while the cell shows
            // IsEnabledText.
            AddSortableHeader(builder, 91, "Enabled", x => x.IsEnabled);

            if (PagePermissionsService.Permissions.AllowEdit)
            {
                builder.OpenComponent<MudTh>(97);
                builder.AddComponentParameter(98, "Style", "text-align:right");
                builder.AddComponentParameter(99, "ChildContent", (RenderFragment)(th => th.AddContent(100, "Actions")));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Uses two outer sequence numbers: sequence for the MudTh and sequence+1 for its content.
        /// For example, 77 gives the MudTh at 77 and ChildContent at 78, and the inner label
        /// builder starts again from 0. InitialDirection is set only when a direction is given.
        /// </summary>
        private static void AddSortableHeader(RenderTreeBuilder builder, int sequence, string title,
            Func<GetValueCategoriesResponse, object> sortBy, SortDirection? initialDirection = null)
        {
            builder.OpenComponent<MudTh>(sequence);
            builder.AddComponentParameter(sequence + 1, "ChildContent", (RenderFragment)(th =>
            {
                th.OpenComponent<MudTableSortLabel<GetValueCategoriesResponse>>(0);
                if (initialDirection.HasValue)
                    th.AddComponentParameter(1, "InitialDirection", initialDirection.Value);
                th.AddComponentParameter(2, "SortBy", sortBy);
                th.AddComponentParameter(3, "ChildContent", (RenderFragment)(label => label.AddContent(4, title)));
                th.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds the cells in the same order as the headers in BuildHeader, plus an edit cell under
        /// the same AllowEdit check.
        /// </summary>
        private void BuildRow(RenderTreeBuilder builder, GetValueCategoriesResponse context)
        {
            AddHighlightedCell(builder, 102, "ExternalName", context.ExternalName);
            builder.AddMarkupContent(107, "\r\n                        ");
            AddHighlightedCell(builder, 108, "InternalName", context.InternalName);
            builder.AddMarkupContent(113, "\r\n                        ");
            AddHighlightedCell(builder, 114, "Type", context.ValueTypeText);
            builder.AddMarkupContent(119, "\r\n                        ");

            AddHighlightedCell(builder, 120, "Is Enabled", context.IsEnabledText);

            if (PagePermissionsService.Permissions.AllowEdit)
            {
                builder.OpenComponent<MudTd>(128);
                builder.AddComponentParameter(129, "DataLabel", "Actions");
                builder.AddComponentParameter(130, "Style", "text-align: right");
                builder.AddComponentParameter(131, "ChildContent", (RenderFragment)(cell =>
                {
                    cell.OpenComponent<MudIconButton>(132);
                    // The lambda captures this row's context, so each edit button opens the dialog
                    // for its own category Id.
                    cell.AddComponentParameter(133, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddUpdate(context.Id)));
                    cell.AddComponentParameter(134, "Variant", Variant.Filled);
                    cell.AddComponentParameter(135, "Color", Color.Primary);
                    cell.AddComponentParameter(136, "Size", Size.Small);
                    cell.AddComponentParameter(137, "Icon", Icons.Material.Filled.Edit);
                    cell.AddComponentParameter(138, "aria-label", "edit");
                    cell.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Uses sequence, sequence+1 and sequence+2 in the outer builder. For example, 102 gives
        /// MudTd 102, DataLabel 103 and ChildContent 104, and the next call starts at 108, after
        /// the markup at 107. The text is shown through a MudHighlighter inside the cell.
        /// </summary>
        private static void AddHighlightedCell(RenderTreeBuilder builder, int sequence, string dataLabel, string text)
        {
            builder.OpenComponent<MudTd>(sequence);
            builder.AddComponentParameter(sequence + 1, "DataLabel", dataLabel);
            builder.AddComponentParameter(sequence + 2, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudHighlighter>(0);
                cell.AddComponentParameter(1, "Text", text);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
