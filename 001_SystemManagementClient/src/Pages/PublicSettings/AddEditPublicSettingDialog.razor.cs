/*
 * A MudBlazor dialog, built in code rather than markup, for creating or editing one public setting
 * of a system. Each time parameters are set it first checks page permissions, asking to navigate
 * to /PublicSettings when none of create, edit or disable is allowed, and then loads the value
 * types and either copies an existing setting into the command model or seeds a new one. The
 * render tree binds every field to the shared model field. Save validates through the validator
 * captured during rendering, stamps a tracking id, sends the model to the setting service and
 * closes with an Ok result on success. The _isLoading flag is shared by loading, saving and
 * rendering: it shows the progress bar and disables Save.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Features.ExternalSettings.Commands;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using System.Net.Http;
using System.Linq.Expressions;
using SystemManagement.Application.Responses.ValueTypes;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Blazored.LocalStorage;

namespace SystemManagement.Client.Pages.PublicSettings
{
    [Microsoft.AspNetCore.Authorization.Authorize]
    public class AddEditPublicSettingDialog : ComponentBase

    {

        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private AuthStateProvider _stateProvider { get; set; }
        /// <summary>
        /// The default! initialisers only silence nullable warnings; Blazor assigns injected
        /// properties before any lifecycle method runs.
        /// </summary>
        [Inject] private IJSRuntime _jsRuntime { get; set; } = default!;
        [Inject] private ILocalStorageService _localStorage { get; set; } = default!;
        [Inject] private HttpClient _httpClient { get; set; } = default!;
        [Inject] private IDialogService _dialogService { get; set; } = default!;
        [Inject] private ISnackbar _snackBar { get; set; } = default!;
        [Inject] private Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService { get; set; } = default!;
        [Inject] private NavigationManager _navigationManager { get; set; } = default!;

        /// <summary>
        /// Assigned by the component reference capture inside the EditForm, so it is set only after
        /// the form has rendered at least once; Save depends on that.
        /// </summary>
        private FluentValidationValidator _fluentValidationValidator;

        [Parameter] public string Title { get; set; }
        /// <summary>
        /// Used only when creating: it becomes the new setting's SystemId. An edited setting takes
        /// its SystemId from the loaded data instead.
        /// </summary>
        [Parameter] public int SystemId { get; set; }
        /// <summary>
        /// Zero means create a new setting; any other value is loaded through
        /// SettingService.GetById and edited.
        /// </summary>
        [Parameter] public int SettingId { get; set; }
        [Inject] public IExternalSettingService SettingService { get; set; }
        [Inject] public IValueTypeService TypeService { get; set; }
        [Inject] public IInternalAccountService InternalAccountService { get; set; }

        /// <summary>
        /// Cascaded by the MudBlazor dialog host; Cancel and the successful Save both end the
        /// dialog through this instance.
        /// </summary>
        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }

        /// <summary>
        /// Starts true so the first render, which happens before LoadData finishes, shows the
        /// progress bar and a disabled Save button.
        /// </summary>
        private bool _isLoading = true;
        /// <summary>
        /// Starts empty so the Data Type select renders with no options until the types arrive.
        /// </summary>
        private List<GetValueTypeResponse> DataTypes { get; set; } = new();
        private bool EnabledFlagDisabled { get; set; }

        /// <summary>
        /// Placeholder so the form has a non-null model to bind on the first render; LoadData
        /// replaces it with a fresh instance.
        /// </summary>
        private AddUpdateExternalSettingsCommand model { get; set; } = new AddUpdateExternalSettingsCommand(0, string.Empty, string.Empty, 0, null, true, true, null);

        /// <summary>
        /// Runs on the first parameter set and again whenever the parent passes parameters, so
        /// permissions and data are re-read each time.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await GetPagePermissions();
            await LoadData();
        }

        private async Task GetPagePermissions()
        {
            // The page key selects which permission set is fetched; the Permissions flags are read
            // only after this await completes.
            await PagePermissionsService.GetPagePermissions("Public System Settings");
            // Redirects only when all three flags are false. A user with AllowDisable alone, for
            // example, stays on the dialog. Passing false for forceLoad keeps the navigation
            // client-side.
            if (!PagePermissionsService.Permissions.AllowCreate && !PagePermissionsService.Permissions.AllowEdit && !PagePermissionsService.Permissions.AllowDisable)
                _navigationManager.NavigateTo("/PublicSettings", false);
        }


        private async Task LoadData()
        {
            _isLoading = true;

            var types = await TypeService.GetAll();
            DataTypes = types.Data;

            // The model is rebuilt on every parameter set, so any unsaved edits in the form are
            // replaced by the loaded or default values.
            model = new AddUpdateExternalSettingsCommand(0, string.Empty, string.Empty, SystemId, null, true, true, null);
            if (SettingId != 0)
            {
                // Edit path: fields are copied one by one from the response; TrackingId is not
                // copied because Save sets it just before sending.
                var result = await SettingService.GetById(SettingId);
                model.Id = result.Data.Id;
                model.InternalName = result.Data.InternalName;
                model.ExternalName = result.Data.ExternalName;
                model.SystemId = result.Data.SystemId;
                model.TypeId = result.Data.TypeId;
                model.IsEnabled = result.Data.IsEnabled;
                model.IsUserEditable = result.Data.IsUserEditable;
            }
            else
            {
                model.SystemId = SystemId;
                // New settings default to the first value type returned. When the list is empty,
                // TypeId keeps the value given by the constructor.
                var type = DataTypes.FirstOrDefault();
                if (type != null)
                {
                    model.TypeId = type.Id;
                }


            }

            // Blazor re-renders after OnParametersSetAsync returns, so clearing the flag here
            // removes the progress bar and enables Save.
            _isLoading = false;
        }

        /// <summary>
        /// Closes the dialog as cancelled without calling the service, so nothing is saved.
        /// </summary>
        private void Cancel() => MudDialog.Cancel();
        private async Task Save()
        {

            // Runs the FluentValidation rules against the form's model. On failure it returns
            // before touching _isLoading, so the form stays editable and shows its messages.
            if (!_fluentValidationValidator.Validate()) return;
            // Disables the Save button during the round trip so a second click cannot submit the
            // same model again.
            _isLoading = true;

            // A tracking id is fetched for every save attempt rather than once per dialog.
            model.TrackingId = await InternalAccountService.GetTrackingId();
            var result = await SettingService.Save(model);
            if (result.Succeeded)
            {
                // Closing with Ok(true) hands true as the result data to whoever awaited this
                // dialog.
                MudDialog.Close(DialogResult.Ok(true));
                _snackBar.Add("The system setting data has been saved.", Severity.Success);
            }
            else
            {
                // On failure the dialog stays open with the user's input intact, so the save can
                // be retried.
                _snackBar.Add("An error occurred saving the system settings.", Severity.Error);
            }

            // Reached on both outcomes; after a successful close it only resets the flag on a
            // dialog that is already closed.
            _isLoading = false;
        }

        /// <summary>
        /// Hand-written render tree. The sequence numbers let Blazor diff renders, so each must
        /// stay fixed to its source position; gaps are allowed, and each nested RenderFragment
        /// writes to its own builder.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(2);
                title.AddComponentParameter(3, "Typo", Typo.h6);
                title.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenComponent<MudIcon>(5);
                    text.AddComponentParameter(6, "Icon", Icons.Material.Filled.Hardware);
                    text.AddComponentParameter(7, "Class", "mr-3 mb-n1");
                    text.CloseComponent();
                    text.AddContent(9, Title);
                }));
                title.CloseComponent();
            }));
            builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<EditForm>(11);
                content.AddComponentParameter(12, "Model", model);
                // The EditContext argument is unused; the form is bound through the Model
                // parameter, which the validator and the For expressions rely on.
                content.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<FluentValidationValidator>(14);
                    // Captures the validator instance on each render so Save can call Validate on
                    // it directly.
                    form.AddComponentReferenceCapture(15, value => _fluentValidationValidator = (FluentValidationValidator)value);
                    form.CloseComponent();
                    // The progress bar is drawn above the fields, which stay rendered and bound
                    // while loading.
                    if (_isLoading)
                    {
                        form.OpenComponent<MudProgressLinear>(16);
                        form.AddComponentParameter(17, "Color", Color.Primary);
                        form.AddComponentParameter(18, "Indeterminate", true);
                        form.AddComponentParameter(19, "Class", "my-7");
                        form.CloseComponent();
                    }
                    form.OpenComponent<MudGrid>(20);
                    form.AddAttribute(21, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<MudItem>(22);
                        grid.AddComponentParameter(23, "xs", 12);
                        grid.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudTextField<string>>(25);
                            // The For expression ties the field to model.ExternalName, so
                            // validation messages for that property appear under this field.
                            item.AddComponentParameter(26, "For", (Expression<Func<string>>)(() => model.ExternalName));
                            item.AddComponentParameter(27, "Label", "External Name");
                            // Value and ValueChanged are paired by hand, giving the two-way
                            // binding that @bind-Value would generate; each change writes straight
                            // into the model.
                            item.AddComponentParameter(28, "Value", model.ExternalName);
                            item.AddComponentParameter(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.ExternalName = value));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(31);
                        grid.AddComponentParameter(32, "xs", 12);
                        grid.AddAttribute(33, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudTextField<string>>(34);
                            item.AddComponentParameter(35, "For", (Expression<Func<string>>)(() => model.InternalName));
                            item.AddComponentParameter(36, "Label", "Internal Name");
                            item.AddComponentParameter(37, "Value", model.InternalName);
                            item.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.InternalName = value));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(40);
                        grid.AddComponentParameter(41, "xs", 12);
                        grid.AddAttribute(42, "ChildContent", (RenderFragment)(item =>
                        {
                            // The select is typed int? to match model.TypeId, which can be null.
                            item.OpenComponent<MudSelect<int?>>(43);
                            item.AddComponentParameter(44, "Label", "Data Type");
                            item.AddComponentParameter(45, "Variant", Variant.Outlined);
                            item.AddComponentParameter(46, "Value", model.TypeId);
                            item.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => model.TypeId = value));
                            item.AddAttribute(48, "ChildContent", (RenderFragment)(select =>
                            {
                                // Every option reuses sequence 49, which Blazor accepts inside a
                                // loop. The foreach variable is fresh on each pass, so each
                                // option's content lambda shows its own type's DisplayName.
                                foreach (var type in DataTypes)
                                {
                                    select.OpenComponent<MudSelectItem<int?>>(49);
                                    select.AddComponentParameter(50, "Value", type.Id);
                                    select.AddAttribute(51, "ChildContent", (RenderFragment)(option =>
                                    {
                                        option.AddContent(52, type.DisplayName);
                                    }));
                                    select.CloseComponent();
                                }
                            }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(54);
                        grid.AddComponentParameter(55, "xs", 12);
                        grid.AddAttribute(56, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudSwitch<bool>>(57);
                            item.AddComponentParameter(58, "Label", "User Editable");
                            item.AddComponentParameter(59, "Color", Color.Success);
                            item.AddComponentParameter(60, "Value", model.IsUserEditable);
                            item.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => model.IsUserEditable = value));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();

                        grid.OpenComponent<MudItem>(63);
                        grid.AddComponentParameter(64, "xs", 12);
                        grid.AddAttribute(65, "ChildContent", (RenderFragment)(item =>
                        {
                            // Only users with AllowDisable can toggle Enabled; others see the same
                            // switch with Disabled set, so the current value stays visible but
                            // cannot be changed.
                            if (PagePermissionsService.Permissions.AllowDisable)
                            {
                                item.OpenComponent<MudSwitch<bool>>(66);
                                item.AddComponentParameter(67, "Label", "Enabled");
                                item.AddComponentParameter(68, "Color", Color.Success);
                                item.AddComponentParameter(69, "Value", model.IsEnabled);
                                item.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => model.IsEnabled = value));
                                item.CloseComponent();
                            }
                            else
                            {
                                // Separate sequence numbers from the enabled branch let Blazor
                                // treat the two switches as distinct components when the
                                // permission changes between renders.
                                item.OpenComponent<MudSwitch<bool>>(71);
                                item.AddComponentParameter(72, "Label", "Enabled");
                                item.AddComponentParameter(73, "Color", Color.Success);
                                item.AddComponentParameter(74, "Disabled", true);
                                item.AddComponentParameter(75, "Value", model.IsEnabled);
                                item.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => model.IsEnabled = value));
                                item.CloseComponent();
                            }
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(77, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(78);
                actions.AddComponentParameter(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(80, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(81, "Cancel");
                }));
                actions.CloseComponent();

                actions.OpenComponent<MudButton>(83);
                actions.AddComponentParameter(84, "Color", Color.Primary);
                // Bound to _isLoading, so Save is unavailable during the initial load and while a
                // save is in flight.
                actions.AddComponentParameter(85, "Disabled", _isLoading);
                actions.AddComponentParameter(86, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                actions.AddAttribute(87, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddContent(88, "Save");
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
