/*
 * Shows a dialog for adding or editing a stub registrant. Each time parameters are set, it resets
 * the command model and waits for counties to load through a `CountyProvider` that is created on
 * first use. It then either copies an existing record into the model (edit) or asks the service
 * for a new registrant id (add). The render tree is built by hand: a `MudDialog` holding an
 * `EditForm` with a FluentValidation validator, a grid of fields bound to the model, and Cancel
 * and Save buttons. Save copies the chosen county's external name into the model, validates, sends
 * the model, and closes the dialog with an Ok result if the save succeeds.
 */
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Features.StubsRegistrants.Commands;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;
using System;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Responses.Organization;

namespace SystemManagement.Client.Pages.NorbeNorStubs;

[Authorize]
public class AddEditStubRegistrant : StateComponentBase
{
    // load text from argument
    [Parameter] public string Title { get; set; }
    /// <summary>
    /// Zero selects add mode; any other value is fetched from the service as an existing record to
    /// edit.
    /// </summary>
    [Parameter] public int StubRegistrantId { get; set; } = 0;

    // access to service layer
    [Inject] public IStubsRegistrantsService StubRegistrantService { get; set; }
    [Inject] public IOrganizationService OrganizationService { get; set; }
    /// <summary>
    /// Supplied by the dialog host; `LoadData`, `Save` and `Cancel` end the dialog through it.
    /// </summary>
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

    // injections for the view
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
    /// Assigned by the component reference capture in `BuildRenderTree`, so it is null until the
    /// form has rendered once.
    /// </summary>
    FluentValidationValidator _fluentValidationValidator;

    /// <summary>
    /// Starts true so the progress bar shows and Save stays disabled until the first load finishes.
    /// </summary>
    private bool _isLoading = true;
    private AddUpdateStubsRegistrantsCommand model = NewCommand();

    private CountyProvider _countyProvider;
    /// <summary>
    /// Built on first access and then reused, so loading, rendering and saving all share one county
    /// list and one selection.
    /// </summary>
    private CountyProvider CountyProvider => _countyProvider ??= new(this, OrganizationService);
    private List<GetAllOrganizationsResponse> Counties => this.CountyProvider.Counties;

    private static AddUpdateStubsRegistrantsCommand NewCommand()
    {
        // A blank command with two zero ids, nine empty strings and a null final argument.
        return new AddUpdateStubsRegistrantsCommand(0, 0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null);
    }

    protected override async Task OnParametersSetAsync()
    {
        // Runs on every parameter change, so the dialog reloads whenever it is given a different
        // id or title.
        await LoadData();
    }

    private async Task LoadData()
    {
        _isLoading = true;
        // Replaces the model so values from a previously loaded record cannot carry over into this
        // one.
        model = NewCommand();

        // wait for the counties to load.
        await this.CountyProvider.LoadCounties();

        // Check if edit or add based on whether an id is provided or not
        if (StubRegistrantId != 0)
        {
            // Edit logic, retrieve details and prepare model
            IResult<StubsRegistrantResponse> result = await StubRegistrantService.GetById(StubRegistrantId);
            // On a failed fetch, shows the first server message and cancels the dialog without
            // filling the model.
            if (!result.Succeeded)
            {
                _snackBar.Add(result.Messages.FirstOrDefault(), Severity.Error);
                MudDialog.Cancel();
                return;
            }
            // Copies each field from the response into the command that the form edits and `Save`
            // sends.
            model.Id = result.Data.Id;
            model.RegistrantId = result.Data.RegistrantId;
            model.FirstName = result.Data.FirstName;
            model.MiddleName = result.Data.MiddleName;
            model.LastName = result.Data.LastName;
            model.AddressLine1 = result.Data.AddressLine1;
            model.AddressLine2 = result.Data.AddressLine2;
            model.City = result.Data.City;
            model.State = result.Data.State;
            model.ZipCode = result.Data.ZipCode;
            model.County = result.Data.County;
            model.DateOfBirth = result.Data.DateOfBirth;
        }
        else
        {
            // Add logic, prepare model
            IResult<int> nextRegId = await StubRegistrantService.GetNewRegistrantId();
            // `StubRegistrantId` is zero in this branch, so the new command keeps id 0.
            model.Id = StubRegistrantId;
            // The new registrant id comes from the service and is displayed read-only in the form.
            model.RegistrantId = nextRegId.Data;
        }
        // Syncs the county dropdown with the stored county value; in add mode that value is still
        // an empty string.
        await this.CountyProvider.SetSelectedOrganizationId(model.County);

        _isLoading = false;
    }

    // Handle clicks
    private async Task Save()
    {
        // get county external name and assign it to the county
        model.County = await this.CountyProvider.GetSelectedCountyExternalName();
        // The county is assigned before validation so the validator checks the name that will be
        // saved.
        if (_fluentValidationValidator.Validate())
        {
            _isLoading = true;

            // While the save is in progress, `_isLoading` disables the Save button and shows the
            // progress bar.
            IResult result = await StubRegistrantService.Save(model);
            if (result.Succeeded)
            {
                // Closing with `Ok(true)` returns a result to the code that opened the dialog; a
                // cancel returns none.
                MudDialog.Close(DialogResult.Ok(true));
                _snackBar.Add($"The stub registrant data has been saved.", Severity.Success);
            }
            else
            {
                // On failure the dialog stays open with the user's edits intact so they can try
                // again.
                _snackBar.Add($"An error occurred saving the stub registrant .", Severity.Error);
            }
            // Reset after both success and failure so the Save button is enabled again.
            _isLoading = false;
        }
    }

    private void Cancel()
    {
        MudDialog.Cancel();
    }

    /// <summary>
    /// Sequence numbers are fixed literals because Blazor's diffing matches frames by sequence;
    /// each position must keep its own number across renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudBlazor.MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenComponent<MudText>(2);
            title.AddAttribute(3, "Typo", Typo.h6);
            title.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
            {
                text.OpenComponent<MudIcon>(5);
                text.AddAttribute(6, "Icon", Icons.Material.Filled.HowToVote);
                text.AddAttribute(7, "Class", "mr-3 mb-n1");
                text.CloseComponent();
                text.AddMarkupContent(8, " ");
                text.AddContent(9, Title);
            }));
            title.CloseComponent();
        }));
        builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
        {
            content.OpenComponent<EditForm>(11);
            content.AddAttribute(12, "Model", model);
            content.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.OpenComponent<FluentValidationValidator>(14);
                // Stores the validator instance so `Save` can call `Validate` on it directly.
                form.AddComponentReferenceCapture(15, validator => _fluentValidationValidator = (FluentValidationValidator)validator);
                form.CloseComponent();
                // The progress bar is added above the grid; the fields themselves still render
                // while loading.
                if (_isLoading)
                {
                    form.OpenComponent<MudProgressLinear>(16);
                    form.AddAttribute(17, "Color", Color.Primary);
                    form.AddAttribute(18, "Indeterminate", true);
                    form.AddAttribute(19, "Class", "my-7");
                    form.CloseComponent();
                }
                form.OpenComponent<MudGrid>(20);
                form.AddAttribute(21, "ChildContent", (RenderFragment)(grid =>
                {
                    // `AddGridItem` uses its base number plus the next two (for example 22, 23,
                    // 24), so base numbers are spaced apart to avoid clashes. Inside each item's
                    // own fragment, numbering restarts at 0.
                    AddGridItem(grid, 22, item => AddTextField(item, () => model.RegistrantId, "Registrant Id", model.RegistrantId, value => model.RegistrantId = value, readOnly: true));
                    AddGridItem(grid, 32, item => AddTextField(item, () => model.LastName, "Last Name", model.LastName, value => model.LastName = value));
                    AddGridItem(grid, 41, item => AddTextField(item, () => model.FirstName, "First Name", model.FirstName, value => model.FirstName = value));
                    AddGridItem(grid, 50, item => AddTextField(item, () => model.MiddleName, "Middle Name", model.MiddleName, value => model.MiddleName = value));
                    AddGridItem(grid, 59, item =>
                    {
                        // The select binds to the provider's `SelectedCountyId`, an organization
                        // id, not to `model.County`; the name is only written to the model in
                        // `Save`.
                        item.OpenComponent<MudSelect<int>>(0);
                        item.AddAttribute(1, "Variant", Variant.Outlined);
                        item.AddAttribute(2, "Label", "County");
                        item.AddAttribute(3, "Value", this.CountyProvider.SelectedCountyId);
                        item.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<int>(this, value => this.CountyProvider.SelectedCountyId = value));
                        item.AddAttribute(5, "ChildContent", (RenderFragment)(options =>
                        {
                            // Each county becomes one option whose value is its `Id` and whose
                            // visible text is its `ExternalName`.
                            foreach (GetAllOrganizationsResponse org in Counties)
                            {
                                options.OpenComponent<MudSelectItem<int>>(6);
                                options.AddAttribute(7, "Value", org.Id);
                                options.AddAttribute(8, "ChildContent", (RenderFragment)(text => text.AddContent(9, org.ExternalName)));
                                options.CloseComponent();
                            }
                        }));
                        item.CloseComponent();
                    });
                    AddGridItem(grid, 73, item => AddTextField(item, () => model.AddressLine1, "Address Line1", model.AddressLine1, value => model.AddressLine1 = value));
                    AddGridItem(grid, 82, item => AddTextField(item, () => model.AddressLine2, "Address Line2", model.AddressLine2, value => model.AddressLine2 = value));
                    AddGridItem(grid, 91, item => AddTextField(item, () => model.City, "City", model.City, value => model.City = value));
                    AddGridItem(grid, 100, item => AddTextField(item, () => model.State, "State", model.State, value => model.State = value));
                    AddGridItem(grid, 109, item => AddTextField(item, () => model.ZipCode, "ZipCode", model.ZipCode, value => model.ZipCode = value));
                    AddGridItem(grid, 112, item =>
                    {
                        // The picked date goes straight into `model.DateOfBirth`, which stays null
                        // until a date is chosen.
                        item.OpenComponent<MudDatePicker>(0);
                        item.AddAttribute(1, "Label", "Date Of Birth");
                        item.AddAttribute(2, "Date", model.DateOfBirth);
                        item.AddAttribute(3, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => model.DateOfBirth = value));
                        item.CloseComponent();
                    });
                }));
                form.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(117, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(118);
            actions.AddAttribute(119, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddAttribute(120, "ChildContent", (RenderFragment)(text => text.AddContent(121, "Cancel")));
            actions.CloseComponent();
            actions.AddMarkupContent(122, " ");
            actions.OpenComponent<MudButton>(123);
            actions.AddAttribute(124, "Color", Color.Primary);
            // Prevents saving during a load or while a previous save is still running.
            actions.AddAttribute(125, "Disabled", _isLoading);
            actions.AddAttribute(126, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            actions.AddAttribute(127, "ChildContent", (RenderFragment)(text => text.AddContent(128, "Save")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps content in a full-width (`xs` 12) grid item, using three consecutive sequence numbers
    /// starting at `sequence`.
    /// </summary>
    private static void AddGridItem(RenderTreeBuilder builder, int sequence, RenderFragment content)
    {
        builder.OpenComponent<MudItem>(sequence);
        builder.AddAttribute(sequence + 1, "xs", 12);
        builder.AddAttribute(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// The `For` expression ties the field to the model property so validation messages for that
    /// property appear under it. The `ReadOnly` attribute is added only when `readOnly` is true;
    /// leaving sequence 3 unused is allowed.
    /// </summary>
    private void AddTextField<T>(RenderTreeBuilder builder, Expression<Func<T>> field, string label, T value, Action<T> setValue, bool readOnly = false)
    {
        builder.OpenComponent<MudTextField<T>>(0);
        builder.AddAttribute(1, "For", field);
        builder.AddAttribute(2, "Label", label);
        if (readOnly)
        {
            builder.AddAttribute(3, "ReadOnly", true);
        }
        builder.AddAttribute(4, "Value", value);
        // Each edit is written back to the model through `setValue`, and the component re-renders
        // because the callback is created for `this`.
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create(this, setValue));
        builder.CloseComponent();
    }
}
