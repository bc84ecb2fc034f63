/*
 * Shows a dialog that loads the elections from IStubsElectionsService into a searchable, sortable,
 * paged table and closes with the Id of the row the user picks. LoadData fills Elections whenever
 * parameters are set. BuildRenderTree then builds the dialog by hand, and BuildElectionTable
 * supplies the toolbar, header, rows and pager. The search text in _searchString is read both by
 * the table's filter and by the highlighter in every cell, so typing narrows the rows and marks
 * the matches in one render. A Select button closes the dialog with DialogResult.Ok, and Cancel
 * closes it as canceled.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using SystemManagement.ClientInfrastructure.Services;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    [Authorize]
    public class SelectElectionDialog : ComponentBase
    {
        [Inject] private System.Net.Http.HttpClient _httpClient { get; set; } = null!;
        [Inject] private MudBlazor.IDialogService _dialogService { get; set; } = null!;
        [Inject] private MudBlazor.ISnackbar _snackBar { get; set; } = null!;
        [Inject] private Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService { get; set; } = null!;
        [Inject] private Microsoft.AspNetCore.Components.NavigationManager _navigationManager { get; set; } = null!;
        [Inject] private IHttpInterceptorManager _interceptor { get; set; } = null!;
        [Inject] private AuthStateProvider _stateProvider { get; set; } = null!;
        [Inject] private IJSRuntime _jsRuntime { get; set; } = null!;
        [Inject] private ILocalStorageService _localStorage { get; set; } = null!;

        [Parameter] public string Title { get; set; } = null!;

        [Inject] public IStubsElectionsService StubElectionService { get; set; } = null!;

        [Parameter] public EventCallback<int?> ElectionSelected { get; set; }

        /// <summary>
        /// LoadData replaces this list as a whole. On a failed load it becomes an empty list, so
        /// the table shows no rows instead of keeping earlier data.
        /// </summary>
        private List<StubsElectionsResponse> Elections { get; set; } = new();
        private MudTable<StubsElectionsResponse> _table = null!;
        /// <summary>
        /// Supplied by the surrounding dialog, so the component must be opened through the dialog
        /// service for SelectElection and Cancel to have an instance to close.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = null!;
        private bool _loading = true;
        /// <summary>
        /// Starts empty, and FilterFunc lets every row through for an empty or whitespace value.
        /// </summary>
        private string _searchString = string.Empty;

        /// <summary>
        /// Runs on the first render and again on each parameter update, so a new Title also
        /// refetches the whole list.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            _loading = true;
            var response = await StubElectionService.GetAll();
            // On failure the user sees a snackbar error and the table becomes empty.
            if (response.Succeeded)
            {
                Elections = response.Data;
            }
            else
            {
                Elections = new List<StubsElectionsResponse>();
                _snackBar.Add("Failed to load elections.", Severity.Error);
            }
            _loading = false;
        }

        /// <summary>
        /// The caller receives the id as the Ok data of the dialog result. BuildRow passes the
        /// row's Id here, not the ElectionId shown in the first column.
        /// </summary>
        private async Task SelectElection(int id)
        {
            MudDialog.Close(DialogResult.Ok(id));
        }

        private void Cancel() => MudDialog.Cancel();

        /// <summary>
        /// Adapts FilterFunc to the single-argument delegate the table expects. It reads
        /// _searchString at call time, so each render filters with the current text.
        /// </summary>
        private bool FilterFunc1(StubsElectionsResponse election) => FilterFunc(election, _searchString);

        /// <summary>
        /// Matches Name first and then Type, both case-insensitively. For example, "pres" matches a
        /// Name of "Presidential". ElectionId is not searched, so typing "42" keeps only rows whose
        /// Name or Type contains "42".
        /// </summary>
        private bool FilterFunc(StubsElectionsResponse election, string searchString)
        {
            if (string.IsNullOrWhiteSpace(searchString))
                return true;
            if (election.Name.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            if (election.Type.Contains(searchString, StringComparison.OrdinalIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// Builds the MudDialog from three fragments: TitleContent, DialogContent and
        /// DialogActions. The sequence numbers are fixed literals within each builder, so the
        /// renderer can match frames across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(2);
                title.AddComponentParameter(3, "Typo", Typo.h6);
                title.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenComponent<MudIcon>(5);
                    text.AddComponentParameter(6, "Icon", Icons.Material.Filled.HowToVote);
                    text.AddComponentParameter(7, "Class", "mr-3 mb-n1");
                    text.CloseComponent();
                    // Separates the icon from the title text.
                    text.AddMarkupContent(8, " ");
                    text.AddContent(9, Title);
                }));
                title.CloseComponent();
            }));
            builder.AddAttribute(10, "DialogContent", (RenderFragment)BuildElectionTable);
            builder.AddAttribute(11, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(12);
                actions.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(14, "ChildContent", (RenderFragment)(label => label.AddContent(15, "Cancel")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildElectionTable(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTable<StubsElectionsResponse>>(0);
            builder.AddComponentParameter(1, "Hover", true);
            builder.AddComponentParameter(2, "Elevation", 25);
            // Passes the current list reference. Because LoadData assigns a new list, the next
            // render hands that new list to the table.
            builder.AddComponentParameter(3, "Items", Elections);
            builder.AddComponentParameter(4, "Dense", true);
            builder.AddComponentParameter(5, "Bordered", true);
            builder.AddComponentParameter(6, "Filter", new Func<StubsElectionsResponse, bool>(FilterFunc1));
            builder.AddComponentParameter(7, "ToolBarContent", (RenderFragment)BuildToolBar);
            builder.AddComponentParameter(8, "HeaderContent", (RenderFragment)BuildHeader);
            // RowTemplate is a RenderFragment<T>: for each item it returns a fragment that
            // BuildRow fills for that row.
            builder.AddComponentParameter(9, "RowTemplate", (RenderFragment<StubsElectionsResponse>)(context => row => BuildRow(row, context)));
            builder.AddComponentParameter(10, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudTablePager>(11);
                pager.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(12, reference => _table = (MudTable<StubsElectionsResponse>)reference);
            builder.CloseComponent();
        }

        private void BuildToolBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "Placeholder", "Search");
            builder.AddComponentParameter(2, "Adornment", Adornment.Start);
            builder.AddComponentParameter(3, "AdornmentIcon", Icons.Material.Filled.Search);
            builder.AddComponentParameter(4, "IconSize", Size.Medium);
            builder.AddComponentParameter(5, "Class", "mt-0");
            // Value and ValueChanged together form a hand-written two-way binding. The callback is
            // created with this as receiver, so setting _searchString re-renders this component,
            // and the filter and highlights update with it.
            builder.AddComponentParameter(6, "Value", _searchString);
            builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchString = value));
            builder.CloseComponent();
        }

        private void BuildHeader(RenderTreeBuilder builder)
        {
            // Each sortable header takes its own outer sequence, 0 to 2, inside a region. The
            // Actions header therefore continues at 3.
            AddSortHeader(builder, 0, x => x.ElectionId, "Election Id");
            AddSortHeader(builder, 1, x => x.Name, "Election");
            AddSortHeader(builder, 2, x => x.Type, "Election Type");

            builder.OpenComponent<MudTh>(3);
            builder.AddComponentParameter(4, "Style", "text-align:right");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(th => th.AddContent(6, "Actions")));
            builder.CloseComponent();
        }

        /// <summary>
        /// OpenRegion gives the inner frames a separate sequence space, so the repeated calls can
        /// reuse inner numbers 0 to 6 without clashing. sortBy picks the value the table sorts on
        /// for that column.
        /// </summary>
        private static void AddSortHeader(RenderTreeBuilder builder, int sequence, Func<StubsElectionsResponse, object> sortBy, string label)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(th =>
            {
                th.OpenComponent<MudTableSortLabel<StubsElectionsResponse>>(2);
                th.AddComponentParameter(3, "InitialDirection", SortDirection.Ascending);
                th.AddComponentParameter(4, "SortBy", sortBy);
                th.AddAttribute(5, "ChildContent", (RenderFragment)(text => text.AddContent(6, label)));
                th.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildRow(RenderTreeBuilder builder, StubsElectionsResponse context)
        {
            // ElectionId is turned into text so it can go through the same highlighter as the
            // string columns.
            AddHighlightedCell(builder, 0, "Election Id", context.ElectionId.ToString());
            AddHighlightedCell(builder, 1, "Election", context.Name);
            AddHighlightedCell(builder, 2, "Election Type", context.Type);

            builder.OpenComponent<MudTd>(3);
            builder.AddComponentParameter(4, "DataLabel", "Actions");
            builder.AddComponentParameter(5, "Style", "text-align: right");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(td =>
            {
                td.OpenComponent<MudButton>(7);
                td.AddComponentParameter(8, "ButtonType", ButtonType.Button);
                td.AddComponentParameter(9, "Variant", Variant.Filled);
                td.AddComponentParameter(10, "Color", Color.Primary);
                // The lambda captures this row's context, so each button sends its own row's Id.
                td.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectElection(context.Id)));
                td.AddComponentParameter(12, "Size", Size.Small);
                td.AddAttribute(13, "ChildContent", (RenderFragment)(label => label.AddContent(14, "Select")));
                td.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void AddHighlightedCell(RenderTreeBuilder builder, int sequence, string dataLabel, string text)
        {
            // This uses the same region scoping as the sort headers, so the three cells can share
            // inner numbers 0 to 5.
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTd>(0);
            builder.AddComponentParameter(1, "DataLabel", dataLabel);
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(td =>
            {
                td.OpenComponent<MudHighlighter>(3);
                td.AddComponentParameter(4, "Text", text);
                // Reads the same _searchString as FilterFunc1, so the marked text in a cell always
                // matches the text that let the row through the filter.
                td.AddComponentParameter(5, "HighlightedText", _searchString);
                td.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
