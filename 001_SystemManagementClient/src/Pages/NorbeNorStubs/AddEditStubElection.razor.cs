/*
 * A dialog form for adding or editing a stub election record. When the parameters are set, the
 * form loads an existing record by its id, or asks the service for a new election id when the id
 * is zero. It copies the values into a command model and into three nullable date fields that the
 * date pickers bind to. Save validates through a FluentValidation component captured during
 * rendering, writes the dates back into the model and sends it to the service. It closes the
 * dialog on success and shows a snackbar either way. The markup is built by hand in
 * BuildRenderTree, using two helpers for text fields and date pickers.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using SystemManagement.Application.Features.StubElections.Commands;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using System.Net.Http;
using Blazored.LocalStorage;
using Microsoft.JSInterop;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components.Web;
using SystemManagement.Application.Responses.StubsElections;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    /// <summary>
    /// Wraps a MudDialog, so it expects to be opened through the dialog service, which supplies the
    /// cascading MudDialog instance used to close or cancel.
    /// </summary>
    [Authorize]
    public class AddEditStubElection : ComponentBase
    {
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
        /// The caption shown in the dialog header next to the vote icon.
        /// </summary>
        [Parameter] public string Title { get; set; }
        /// <summary>
        /// Zero means a new record; any other value is looked up with GetById in LoadData.
        /// </summary>
        [Parameter] public int StubElectionId { get; set; }
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it stays null until the
        /// form has rendered once; Save calls Validate on it.
        /// </summary>
        private FluentValidationValidator _fluentValidationValidator;

        /// <summary>
        /// Starts true so the progress bar shows and Save stays disabled until LoadData finishes.
        /// </summary>
        private bool _isLoading = true;
        private AddUpdateStubsElectionsCommand model = new AddUpdateStubsElectionsCommand(0, 0, string.Empty, string.Empty, DateTime.Today.Date, 0, DateTime.Today.Date, DateTime.Today.Date);

         [Inject] public IStubsElectionsService StubsElectionsService { get; set; }
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        /// <summary>
        /// The date pickers bind to DateTime?, so these nullable copies hold the edited dates, and
        /// Save writes them back into the model.
        /// </summary>
        private DateTime? electionDate = DateTime.Today.Date;
        private DateTime? booksClosed = DateTime.Today.Date;
        private DateTime? booksOpened = DateTime.Today.Date;

        /// <summary>
        /// Runs on every parameter set, not just the first, so each new set of parameters rebuilds
        /// the model from the service.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData();
        }
        private async Task LoadData()
        {
            _isLoading = true;

            // Resets the model before loading, so no values from an earlier id carry over.
            model = new AddUpdateStubsElectionsCommand(0, 0,"", "", DateTime.Today.Date, 0, DateTime.Today.Date, DateTime.Today.Date);
            if (StubElectionId != 0)
            {
               
               
                var response = await StubsElectionsService.GetById(StubElectionId);
                // On failure, shows the first server message and cancels the dialog, returning
                // before _isLoading is cleared.
                if (!response.Succeeded)
                {
                    _snackBar.Add(response.Messages.FirstOrDefault(), Severity.Error);
                    MudDialog.Cancel();
                    return;
                }
                // Each date is written to both the model and its nullable field; the pickers show
                // the field, and Save reads from it.
                model.Id = response.Data.Id;
                model.ElectionId = response.Data.ElectionId;
                model.ElectionName = response.Data.Name;
                model.ElectionType = response.Data.Type;
                model.ElectionDate = response.Data.ElectionDate;
                this.electionDate = response.Data.ElectionDate;
                model.ExternalElectionId = response.Data.ExternalElectionId;
                model.BooksClosed = response.Data.BooksClosed;
                this.booksClosed= response.Data.BooksClosed;
                model.BooksOpened = response.Data.BooksOpened;
                this.booksOpened = response.Data.BooksOpened;

            }
            else
            {

                // A new record gets its ElectionId from the service. Id stays at StubElectionId,
                // which is zero on this branch.
                var response = await StubsElectionsService.GetNewElectionId();
                
                model.Id = StubElectionId;
                model.ElectionId = response.Data;
                
            }

            _isLoading = false;
        }

        private async Task Save()
        {
            // Nothing is saved or reset when validation fails; the validator component shows the
            // messages against the fields named by the For expressions.
            if (_fluentValidationValidator.Validate())
            {

                // Disables the Save button while the request runs, which blocks a second submit.
                _isLoading = true;

                // A cleared picker leaves null. The fallback is DateTime.Now, which keeps the time
                // of day, unlike the DateTime.Today.Date defaults used elsewhere.
                model.ElectionDate = this.electionDate ?? DateTime.Now;
                model.BooksClosed = this.booksClosed ?? DateTime.Now;
                model.BooksOpened = this.booksOpened ?? DateTime.Now;

                var response = await StubsElectionsService.Save(model);
                if (response.Succeeded)
                {
                    // Closes with a true result so the caller can tell a save from a cancel, then
                    // shows the success message.
                    MudDialog.Close(DialogResult.Ok(true));
                    _snackBar.Add("The stub election data has been saved.", Severity.Success);
                }
                else
                {
                    _snackBar.Add("An error occurred saving the stub election .", Severity.Error);
                }
                _isLoading = false;
            }
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// The sequence numbers must stay constant per call site so the diff can match frames
        /// between renders. Each grid item takes three numbers (sequence, sequence+1, sequence+2),
        /// and the starting values 22, 32, 41 and so on leave gaps so they never overlap.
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
                    text.AddMarkupContent(8, "\r\n            ");
                    text.AddContent(9, Title);
                }));
                title.CloseComponent();
            }));
            builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(11);
                content.AddAttribute(12, "Model", model);
                // The EditForm passes its EditContext, but the fields bind straight to the model
                // and the date fields through the lambdas below.
                content.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<FluentValidationValidator>(14);
                    // Captures the validator instance on each render, so Save always calls the
                    // current one.
                    form.AddComponentReferenceCapture(15, value => _fluentValidationValidator = (FluentValidationValidator)value);
                    form.CloseComponent();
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
                        // Election Id is read-only here; its value comes from the server, either
                        // the loaded record or GetNewElectionId.
                        AddGridItem(grid, 22, item => AddTextField(item, () => model.ElectionId, "Election Id", true, model.ElectionId, value => model.ElectionId = value));
                        AddGridItem(grid, 32, item => AddTextField(item, () => model.ExternalElectionId, "External Election Id", false, model.ExternalElectionId, value => model.ExternalElectionId = value));
                        AddGridItem(grid, 41, item => AddTextField(item, () => model.ElectionName, "Name", false, model.ElectionName, value => model.ElectionName = value));
                        AddGridItem(grid, 50, item => AddTextField(item, () => model.ElectionType, "Type", false, model.ElectionType, value => model.ElectionType = value));
                        // Date pickers bind to the nullable fields, not the model; Save copies
                        // them into the model.
                        AddGridItem(grid, 59, item => AddDatePicker(item, "Election Date", () => electionDate, electionDate, value => electionDate = value));
                        AddGridItem(grid, 68, item => AddDatePicker(item, "Books Closed", () => booksClosed, booksClosed, value => booksClosed = value));
                        AddGridItem(grid, 77, item => AddDatePicker(item, "Books Opened", () => booksOpened, booksOpened, value => booksOpened = value));
                    }));
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(85, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(86);
                actions.AddAttribute(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(88, "ChildContent", (RenderFragment)(button => button.AddContent(89, "Cancel")));
                actions.CloseComponent();
                actions.AddMarkupContent(90, "\r\n        ");
                actions.OpenComponent<MudButton>(91);
                actions.AddAttribute(92, "Color", Color.Primary);
                // Re-evaluated on each render, so the button enables again once LoadData or Save
                // clears _isLoading.
                actions.AddAttribute(93, "Disabled", _isLoading);
                actions.AddAttribute(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                actions.AddAttribute(95, "ChildContent", (RenderFragment)(button => button.AddContent(96, "Save")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in a full-width MudItem (xs 12), so each field takes its own row; it uses
        /// three consecutive sequence numbers starting at the given one.
        /// </summary>
        private static void AddGridItem(RenderTreeBuilder grid, int sequence, RenderFragment childContent)
        {
            grid.OpenComponent<MudItem>(sequence);
            grid.AddAttribute(sequence + 1, "xs", 12);
            grid.AddAttribute(sequence + 2, "ChildContent", childContent);
            grid.CloseComponent();
        }

        /// <summary>
        /// Generic so one helper serves both int and string properties. The For expression points
        /// validation messages at the matching model property, and ValueChanged writes edits back
        /// through setValue.
        /// </summary>
        private void AddTextField<T>(RenderTreeBuilder builder, Expression<Func<T>> field, string label, bool readOnly, T value, Action<T> setValue)
        {
            builder.OpenComponent<MudTextField<T>>(0);
            builder.AddAttribute(1, "For", field);
            builder.AddAttribute(2, "Label", label);
            // ReadOnly is only added when needed. Skipping sequence 3 is allowed because sequence
            // numbers only need to rise within this fragment.
            if (readOnly)
            {
                builder.AddAttribute(3, "ReadOnly", true);
            }
            builder.AddAttribute(4, "Value", value);
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<T>(this, setValue));
            builder.CloseComponent();
        }

        /// <summary>
        /// Binds Date one way and pushes changes through setDate. The For expression links the
        /// picker to validation for the given nullable field.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, string label, Expression<Func<DateTime?>> field, DateTime? date, Action<DateTime?> setDate)
        {
            builder.OpenComponent<MudDatePicker>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "For", field);
            builder.AddAttribute(3, "Date", date);
            builder.AddAttribute(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, setDate));
            builder.CloseComponent();
        }
    }
}
