/*
 * Shows a MudBlazor dialog for creating or editing a role within a system, with its markup built
 * by hand in BuildRenderTree. Each time parameters arrive, the role named by RoleId is loaded into
 * the shared model; for a new role only SystemId is copied in. The form's text field and switch
 * write straight into that same model. Save checks the form with the validator captured during
 * rendering, sends the model and a tracking id to the role service, and closes the dialog with an
 * Ok result on success. Manage Permissions saves first and then opens the permissions dialog for
 * the role's id, name and system.
 */
using MudBlazor;
using Severity = MudBlazor.Severity;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Net.Http;
using SystemManagement.ClientInfrastructure.Authentication;
using System.Net.Http.Json;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Authorization;
using SystemManagement.Shared.Wrapper;
using SystemManagement.Application.Features.Role.Commands;
using SystemManagement.Application.Responses.Role;
using SystemManagement.Application.Features.Role.Queries;
using SystemManagement.Client.Extensions;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using FluentValidation;
using SystemManagement.Application.Extensions;
using Blazored.FluentValidation;

namespace SystemManagement.Client.Pages.Roles
{
    [Authorize]
    public class AddEditRoleDialog : ComponentBase
    {
        /// <summary>
        /// Set by the component reference capture in BuildRenderTree, so it is null until the form
        /// has rendered once; AddUpdate calls Validate on it.
        /// </summary>
        FluentValidationValidator _fluentValidationValidator;
        [Inject] private IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private AuthStateProvider _stateProvider { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ILocalStorageService _localStorage { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        [Inject] public IRoleService RoleService { get; set; }
        [Inject] public ISystemService SystemService { get; set; }
        [Inject] public IInternalAccountService InternalAccountService { get; set; }

        /// <summary>
        /// Starts true so that any render before loading finishes shows the progress bar and
        /// disables Save.
        /// </summary>
        private bool _isLoading = true;

        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }
        [Parameter] public int RoleId { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public int SystemId { get; set; }
        /// <summary>
        /// One command object is shared by loading, the bound inputs and saving. This code treats a
        /// RoleId of 0 on it as a role that has not been saved yet.
        /// </summary>
        private AddUpdateRoleCommand model { get; set; } = new AddUpdateRoleCommand(0, string.Empty, false, true, 0, 0);

        /// <summary>
        /// Runs every time the parent passes parameters, so the role is fetched into the model
        /// again on each pass.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            // _isLoading is cleared only after LoadRole finishes, and this includes the path where
            // a failed lookup cancels the dialog.
            _isLoading = true;
            await Task.WhenAll(LoadRole());
            _isLoading = false;
        }

        private async Task LoadRole()
        {
            // A RoleId parameter of 0 means the dialog is creating a role, so nothing is fetched.
            if (RoleId != 0)
            {
                IResult<GetRoleByIdResponse> role = await RoleService.GetById(RoleId);
                // A failed lookup is reported and closes the dialog.
                if (role.Succeeded)
                {
                    model.Name = role.Data.Name;
                    model.IsDefault = role.Data.IsDefault;
                    model.IsActive = role.Data.IsActive;
                    model.RoleId = role.Data.Id;
                    // SystemId comes from the dialog parameter, not from the fetched role.
                    model.SystemId = SystemId;
                }
                else
                {
                    // Only the first error message is shown; if there are no messages,
                    // FirstOrDefault gives null.
                    _snackBar.Add(role.Messages.FirstOrDefault(), Severity.Error);
                    MudDialog.Cancel();
                }
            }
            else
            {
                model.SystemId = SystemId;
            }
        }

        private async Task AddUpdate()
        {
            // When validation fails nothing else happens: the validator marks the invalid fields
            // and _isLoading is left as it is.
            if (_fluentValidationValidator.Validate())
            {
                _isLoading = true;
                // A tracking id is fetched for each save attempt and stored on the model before
                // the model is sent.
                model.TrackingId = await InternalAccountService.GetTrackingId();
                IResult<int> result = await RoleService.AddUpdate(model);
                if (result.Succeeded)
                {
                    // The message is chosen before RoleId is overwritten. For a new role RoleId is
                    // still 0, so "Role created!" is shown. The returned id, for example 7, is
                    // then stored so that ManagePermissions can pass it on.
                    _snackBar.Add(model.RoleId == 0 ? "Role created!" : "Role updated", Severity.Success);
                    model.RoleId = result.Data;
                    // Hands Ok(true) back as the dialog result to whoever awaited this dialog.
                    MudDialog.Close(DialogResult.Ok(true));
                }
                else
                {
                    // Failures are shown with Normal severity, and the dialog stays open so the
                    // user can try again.
                    _snackBar.Add(result.Messages.FirstOrDefault(), Severity.Normal);
                }

                _isLoading = false;
            }
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private async Task ManagePermissions()
        {
            // Saving first gives a new role its id. An existing role already has a nonzero RoleId,
            // so the check below does not stop it when the save fails validation or is rejected,
            // and the permissions dialog still opens.
            await AddUpdate();
            // A new role that was not saved has no id, so there are no permissions to manage.
            if (model.RoleId == 0)
            {
                return;
            }
            var parameters = new DialogParameters<AddEditRolePermissionsDialog>();
            parameters.Add(x => x.RoleId, model.RoleId);
            parameters.Add(x => x.RoleName, model.Name);
            parameters.Add(x => x.SystemId, model.SystemId);

            var options = new DialogOptions() { MaxWidth = MaxWidth.Large, FullWidth = true };
            var dialog = await _dialogService.ShowAsync<AddEditRolePermissionsDialog>("Create Role Permission", parameters, options);
            // Waits for the permissions dialog to close; its result is not read.
            await dialog.Result;
        }

        /// <summary>
        /// Sequence numbers are fixed literals so the renderer can match frames between renders,
        /// and each one is used only once in this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(2);
                title.AddAttribute(3, "Typo", Typo.h6);
                title.AddAttribute(4, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenComponent<MudIcon>(5);
                    text.AddAttribute(6, "Icon", Icons.Material.Filled.LockPerson);
                    text.AddAttribute(7, "Class", "mr-3 mb-n1");
                    text.CloseComponent();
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
                    // Stores the rendered validator in _fluentValidationValidator, which AddUpdate
                    // depends on.
                    form.AddComponentReferenceCapture(15, value => _fluentValidationValidator = (FluentValidationValidator)value);
                    form.CloseComponent();
                    // The bar appears above the fields while loading, and the fields themselves
                    // stay rendered.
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
                        grid.OpenComponent<MudItem>(22);
                        grid.AddAttribute(23, "xs", 12);
                        grid.AddAttribute(24, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudTextField<string>>(25);
                            // For tells validation which property the messages belong to, while
                            // Value and ValueChanged copy each edit straight into model.Name.
                            item.AddAttribute(26, "For", (Expression<Func<string>>)(() => model.Name));
                            item.AddAttribute(27, "Label", "Role Name");
                            item.AddAttribute(28, "Value", model.Name);
                            item.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { model.Name = value; }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                        grid.OpenComponent<MudItem>(31);
                        grid.AddAttribute(32, "xs", 12);
                        grid.AddAttribute(33, "ChildContent", (RenderFragment)(item =>
                        {
                            // Only IsActive has a control here; IsDefault has none, so the value
                            // loaded from the role is sent back unchanged.
                            item.OpenComponent<MudSwitch<bool>>(34);
                            item.AddAttribute(35, "Label", "Enabled");
                            item.AddAttribute(36, "Color", Color.Success);
                            item.AddAttribute(37, "Value", model.IsActive);
                            item.AddAttribute(38, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { model.IsActive = value; }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(39, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(40);
                // Unlike Save, this button is not disabled while _isLoading is true.
                actions.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ManagePermissions));
                actions.AddAttribute(42, "ChildContent", (RenderFragment)(label => label.AddContent(43, "Manage Permissions")));
                actions.CloseComponent();
                actions.OpenComponent<MudButton>(45);
                actions.AddAttribute(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(47, "ChildContent", (RenderFragment)(label => label.AddContent(48, "Cancel")));
                actions.CloseComponent();
                actions.OpenComponent<MudButton>(50);
                actions.AddAttribute(51, "Color", Color.Primary);
                // Save is disabled while a load or save is running, because AddUpdate sets
                // _isLoading before its first await.
                actions.AddAttribute(52, "Disabled", _isLoading);
                actions.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddUpdate));
                actions.AddAttribute(54, "ChildContent", (RenderFragment)(label => label.AddContent(55, "Save")));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
