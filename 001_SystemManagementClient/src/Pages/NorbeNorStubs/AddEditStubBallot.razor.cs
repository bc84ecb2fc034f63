/*
 * Provides a MudBlazor dialog for adding or editing one stub ballot data record, with its markup
 * built by hand in C# rather than from Razor. Whenever parameters are set, LoadData replaces the
 * shared model and fills it either from an existing record looked up by id or from the registrant
 * and election ids passed in by the caller. The registrant name lives on a lazily created
 * RegistrantSelectionDialog helper, and the election name is kept in a field. Both search buttons
 * open selection dialogs whose choices are written back into the model. Save validates through the
 * captured FluentValidationValidator, sends the model to the service and closes the dialog with
 * true when the save succeeds.
 */
using System;
using System.Net.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using MudBlazor;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.Shared.Wrapper;
using Blazored.FluentValidation;
using SystemManagement.Application.Extensions;
using System.Threading.Tasks;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Application.Features.StubsBallotData.Commands;
using SystemManagement.Application.Responses.StubsBallotData;
using SystemManagement.Application.Features.StubsBallotData.Queries;
using SystemManagement.Application.Responses.StubsElections;
using System.Linq.Expressions;

namespace SystemManagement.Client.Pages.NorbeNorStubs;

[Authorize]
public class AddEditStubBallot : StateComponentBase
{
    /// <summary>
    /// Starts true because the first render can happen while LoadData is still awaiting, so the
    /// progress bar shows and Save stays disabled until the data is in.
    /// </summary>
    private bool _isLoading = true;
    /// <summary>
    /// Gives the EditForm a non-null model for a render that happens before LoadData finishes;
    /// LoadData replaces this instance.
    /// </summary>
    private AddUpdateStubsBallotDataCommand model = new AddUpdateStubsBallotDataCommand(0,0,0,0,string.Empty,string.Empty);
    /// <summary>
    /// Backing field for the RegistrantSelectionDialog property, which creates it on first access.
    /// </summary>
    private RegistrantSelectionDialog _registrantSelectionDialog;
    private FluentValidationValidator _fluentValidationValidator;
    /// <summary>
    /// Text shown in the read-only Election field; it is filled by GetElectionName, by GetElection
    /// or from the loaded record.
    /// </summary>
    private string electionName = string.Empty;
    [Parameter] public string Title { get; set; }
    /// <summary>
    /// A non-zero value puts the dialog in edit mode; zero means add mode, which takes its ids from
    /// StubRegistrantId and StubElectionId instead.
    /// </summary>
    [Parameter] public int StubBallotDataId { get; set; }
    [Parameter] public int StubRegistrantId { get; set; }

    [Parameter] public int StubElectionId { get; set; }
    [Inject] public IStubsRegistrantsService StubsRegistrantsService { get; set; }
    [Inject] public IStubsElectionsService StubsElectionsService { get; set; }
    [Inject] public IStubsBallotDataService StubsBallotDataService { get; set; }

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
    /// The cascaded dialog instance that Save, Cancel and a failed load use to close this dialog.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
    /// <summary>
    /// The callback reads the model field through this, so a selection always lands in whichever
    /// model LoadData last assigned.
    /// </summary>
    private RegistrantSelectionDialog RegistrantSelectionDialog { get {
            return _registrantSelectionDialog ?? (_registrantSelectionDialog = new RegistrantSelectionDialog(
                        this,
                        StubsRegistrantsService,
                        _dialogService,
                        stubsRegistrantResponse =>
                        {
                            model.RegistrantId = stubsRegistrantResponse.Id;
                            return Task.CompletedTask;
                        }
                        ));
        }}

    /// <summary>
    /// Runs on every parameter change, not only the first, so any new parameters from the parent
    /// reload the data and throw away unsaved edits.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await LoadData();
    }

    private async Task LoadData()
    {
        _isLoading = true;
        // A fresh command keeps values from an earlier load from carrying over when switching
        // between edit and add.
        model = new AddUpdateStubsBallotDataCommand(0,0,0,0,string.Empty,string.Empty);
        if (StubBallotDataId != 0)
        {
            IResult<StubsBallotDataResponse> stubsBallotDataResult = await StubsBallotDataService.GetById(StubBallotDataId);
            // A failed lookup is reported and closes the dialog.
            if (!stubsBallotDataResult.Succeeded)
            {
                _snackBar.Add(stubsBallotDataResult.Messages.FirstOrDefault(), Severity.Error);
                MudDialog.Cancel();
                return;
            }
            model.Id = stubsBallotDataResult.Data.Id;
            model.ElectionId = stubsBallotDataResult.Data.ElectionId;
            model.RegistrantId = stubsBallotDataResult.Data.RegistrantId;
            model.DataId = stubsBallotDataResult.Data.DataId;
            model.Status = stubsBallotDataResult.Data.Status;
            model.StatusReason = stubsBallotDataResult.Data.StatusReason;
            // In edit mode the registrant name comes straight from the record, so no registrant
            // lookup is needed.
            RegistrantSelectionDialog.RegistrantName = stubsBallotDataResult.Data.RegistrantLastFirstMiddle;
            electionName = stubsBallotDataResult.Data.ElectionName;
        }
        else
        {
            // In add mode the ids come straight from the parameters and may be zero when the
            // caller supplied none.
            model.RegistrantId = StubRegistrantId;
            model.ElectionId = StubElectionId;
            await RegistrantSelectionDialog.SetRegistrantName(StubRegistrantId);
            await GetElectionName();
        }


        _isLoading = false;
    }

    /// <summary>
    /// Looks up by the StubElectionId parameter, not by model.ElectionId. A null result or null
    /// data shows the placeholder prompt instead of a name, and Succeeded is not checked.
    /// </summary>
    private async Task GetElectionName()
    {
        electionName = string.Empty;
        IResult<StubsElectionsResponse> stubsElectionResult = await StubsElectionsService.GetById(StubElectionId);
        if (stubsElectionResult != null && stubsElectionResult.Data != null)
        {
            electionName = stubsElectionResult.Data.Name;
        }
        else
        {
            electionName = "Select An Election";
        }
    }
    /// <summary>
    /// Opens the election picker and, if the user does not cancel, fetches the chosen election so
    /// that the id and the displayed name both come from the service.
    /// </summary>
    private async Task GetElection()
    {
        string title = "Select An Election";
        DialogParameters<SelectElectionDialog> dialogParameters = new DialogParameters<SelectElectionDialog>
        {
            { x => x.Title, title }
        };
        DialogOptions dialogOptions = new DialogOptions { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true };
        // The first await gets the dialog reference, and the second waits on its Result, which
        // completes only when the picker closes.
        var dialogResult = await (await _dialogService.ShowAsync<SelectElectionDialog>(title, dialogParameters, dialogOptions)).Result;
        if (!dialogResult.Canceled)
        {
            // The picker's result data must be a boxed int, or this cast throws.
            int electionId = (int)dialogResult.Data;
            IResult<StubsElectionsResponse> stubsElection = await StubsElectionsService.GetById(electionId);
            // The model is changed only when the lookup succeeds; otherwise the previous election
            // stays selected.
            if (stubsElection != null && stubsElection.Succeeded)
            {
                model.ElectionId = stubsElection.Data.Id;
                electionName = stubsElection.Data.Name;
            }
            StateHasChanged();
        }
    }
    /// <summary>
    /// A validation failure returns before _isLoading is touched. A failed save keeps the dialog
    /// open with the model intact so the user can retry.
    /// </summary>
    private async Task Save()
    {
        if (!_fluentValidationValidator.Validate()) return;
        _isLoading = true;
        var response = await StubsBallotDataService.Save(model);
        if (response.Succeeded)
        {
            // Closing with Ok(true) lets the opener tell a saved result apart from a cancel.
            MudDialog.Close(DialogResult.Ok(true));
            _snackBar.Add("The stub ballot data has been saved.", Severity.Success);
        }
        else
        {
            _snackBar.Add("An error occurred saving the stub ballot data.", Severity.Error);
        }
        _isLoading = false;
    }

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    /// <summary>
    /// The root is a MudDialog with three fragments. Each fragment gets its own builder, so the
    /// sequence numbers restart at 0 in each one.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)BuildTitleContent);
        builder.AddAttribute(2, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddAttribute(3, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
    }

    private void BuildTitleContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddAttribute(1, "Typo", Typo.h6);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder =>
        {
            textBuilder.OpenComponent<MudIcon>(0);
            textBuilder.AddAttribute(1, "Icon", Icons.Material.Filled.HowToVote);
            textBuilder.AddAttribute(2, "Class", "mr-3 mb-n1");
            textBuilder.CloseComponent();
            textBuilder.AddContent(3, Title);
        }));
        builder.CloseComponent();
    }

    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<EditForm>(0);
        builder.AddAttribute(1, "Model", model);
        // The EditContext argument is ignored; the lambda just returns BuildForm as the fragment.
        builder.AddAttribute(2, "ChildContent", (RenderFragment<EditContext>)(context => BuildForm));
        builder.CloseComponent();
    }

    private void BuildForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FluentValidationValidator>(0);
        // Saves the validator reference that Save calls. It sits inside the EditForm so it
        // receives the form's cascaded EditContext.
        builder.AddComponentReferenceCapture(1, value => _fluentValidationValidator = (FluentValidationValidator)value);
        builder.CloseComponent();
        // The bar is added above the grid while loading, and the grid is still rendered beneath
        // it.
        if (_isLoading)
        {
            builder.OpenComponent<MudProgressLinear>(2);
            builder.AddAttribute(3, "Color", Color.Primary);
            builder.AddAttribute(4, "Indeterminate", true);
            builder.AddAttribute(5, "Class", "my-7");
            builder.CloseComponent();
        }
        builder.OpenComponent<MudGrid>(6);
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildGrid);
        builder.CloseComponent();
    }

    private void BuildGrid(RenderTreeBuilder builder)
    {
        // The grid items start at sequences 0, 3, 6, 9 and 12 because AddGridItem uses the base
        // value and the next two. For example, the item at 3 takes 3, 4 and 5, so no two items
        // collide.
        AddGridItem(builder, 0, itemBuilder => AddSearchField(itemBuilder, RegistrantSelectionDialog.RegistrantName, "Registrant",
            "search for a registrant", RegistrantSelectionDialog.SelectRegistrantFromDialog, "filter by registrant", null));
        // The election button gets Variant.Text and no aria label; the registrant button leaves
        // the variant unset.
        AddGridItem(builder, 3, itemBuilder => AddSearchField(itemBuilder, electionName, "Election",
            "search for an election", GetElection, null, Variant.Text));
        // Each bound field passes a lambda expression, used by For to link validation messages,
        // together with the current value and a setter that writes back into the model.
        AddGridItem(builder, 6, itemBuilder => AddBoundField(itemBuilder, () => model.DataId, "Ballot Id", model.DataId, value => model.DataId = value));
        AddGridItem(builder, 9, itemBuilder => AddBoundField(itemBuilder, () => model.Status, "Status", model.Status, value => model.Status = value));
        AddGridItem(builder, 12, itemBuilder => AddBoundField(itemBuilder, () => model.StatusReason, "Status Reason", model.StatusReason, value => model.StatusReason = value));
    }

    /// <summary>
    /// Wraps content in a full-width MudItem, using three consecutive sequence numbers starting at
    /// the given one.
    /// </summary>
    private static void AddGridItem(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenComponent<MudItem>(sequence);
        builder.AddAttribute(sequence + 1, "xs", 12);
        builder.AddAttribute(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a read-only text field beside a search icon button inside a tooltip. The optional
    /// variant and aria label are left out when null; their fixed sequence numbers simply leave
    /// gaps.
    /// </summary>
    private void AddSearchField(RenderTreeBuilder builder, string value, string label, string tooltip, Func<Task> onSearch, string ariaLabel, Variant? variant)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-items-center");
        builder.OpenComponent<MudTextField<string>>(2);
        builder.AddAttribute(3, "Value", value);
        builder.AddAttribute(4, "Label", label);
        builder.AddAttribute(5, "ReadOnly", true);
        builder.CloseComponent();
        builder.OpenComponent<MudTooltip>(6);
        builder.AddAttribute(7, "Text", tooltip);
        builder.AddAttribute(8, "Placement", Placement.Start);
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            tooltipBuilder.OpenComponent<MudIconButton>(0);
            if (variant.HasValue)
            {
                tooltipBuilder.AddAttribute(1, "Variant", variant.Value);
            }
            tooltipBuilder.AddAttribute(2, "Icon", Icons.Material.Filled.Search);
            tooltipBuilder.AddAttribute(3, "Class", "ml-2");
            if (ariaLabel != null)
            {
                tooltipBuilder.AddAttribute(4, "aria-label", ariaLabel);
            }
            // Using this as the callback receiver makes the component re-render after onSearch
            // completes.
            tooltipBuilder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onSearch));
            tooltipBuilder.AddAttribute(6, "Color", Color.Primary);
            tooltipBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// MudTextField&lt;T&gt; converts the typed text to T, and ValueChanged hands the converted
    /// value to setValue to update the model.
    /// </summary>
    private void AddBoundField<T>(RenderTreeBuilder builder, Expression<Func<T>> field, string label, T value, Action<T> setValue)
    {
        builder.OpenComponent<MudTextField<T>>(0);
        builder.AddAttribute(1, "For", field);
        builder.AddAttribute(2, "Label", label);
        builder.AddAttribute(3, "Value", value);
        builder.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create(this, setValue));
        builder.CloseComponent();
    }

    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudButton>(0);
        builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Cancel")));
        builder.CloseComponent();
        builder.OpenComponent<MudButton>(3);
        builder.AddAttribute(4, "Color", Color.Primary);
        // Disabling Save while _isLoading is true blocks saving during a load and a second click
        // while a save is running.
        builder.AddAttribute(5, "Disabled", _isLoading);
        builder.AddAttribute(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Save")));
        builder.CloseComponent();
    }
}
