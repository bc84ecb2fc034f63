/*
 * A MudBlazor dialog that creates a permission when PermissionId is 0 and edits an existing one
 * otherwise. Whenever parameters are set, LoadData raises the loading flag and fills the shared
 * model, fetching the current name through the permissions service when editing, then clears the
 * flag. The render tree binds a text field to model.Name inside an EditForm and captures the
 * FluentValidation validator. AddUpdate checks that validator, stamps a tracking id and sends the
 * model. A successful save closes the dialog with Ok(true), while the Cancel button or a failed
 * edit lookup cancels it.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Features.Permissions.Commands;
using SystemManagement.Application.Responses.Permissions;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Threading.Tasks;

namespace SystemManagement.Client.Pages.Permissions
{
    [Authorize]
    public class AddEditPermissionDialog : ComponentBase
    {
        [Inject] IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private AuthStateProvider _stateProvider { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private Blazored.LocalStorage.ILocalStorageService _localStorage { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        FluentValidationValidator _fluentValidationValidator;
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }

        /// <summary>
        /// Starts true, so the first render shows the progress bar and a disabled Save button
        /// before any data has loaded. It is set back to false only when LoadData finishes or a
        /// validated save returns.
        /// </summary>
        private bool _isLoading = true;

        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        [Parameter] public int PermissionId { get; set; }

        [Parameter] public string Title { get; set; }
        [Parameter] public int SystemId { get; set; }
        [Inject] public IPermissionsService PermissionService { get; set; }
        [Inject] public ISystemService SystemService { get; set; }
        [Inject] public IInternalAccountService InternalAccountService { get; set; }

        /// <summary>
        /// The single form model shared by loading, binding and saving. It starts with zeros and an
        /// empty name, and a PermissionId of 0 both selects creation and picks the "created"
        /// success message.
        /// </summary>
        AddUpdatePermissionCommand model { get; set; } = new(0, string.Empty, 0, 0);

        /// <summary>
        /// This runs on every parameter change, not just the first, so a dialog given a different
        /// PermissionId reloads instead of keeping the previous name.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            this._isLoading = true;
            // WhenAll over a one-item list awaits only LoadPermission. Further loaders added to
            // the list would run concurrently under the same loading flag.
            await Task.WhenAll(new List<Task>() { LoadPermission() });
            this._isLoading = false;
        }

        /// <summary>
        /// For PermissionId 7, this fetches permission 7 and copies its name, the dialog's SystemId
        /// and the id 7 into the model. For 0, it sets only SystemId, and Name keeps its initial
        /// empty string.
        /// </summary>
        private async Task LoadPermission()
        {
            if (this.PermissionId != 0)
            {
                IResult<GetPermissionByIdResponse> response = await this.PermissionService.GetById(this.PermissionId);
                // A failed lookup is reported and closes the dialog, so no save can create a
                // permission in its place.
                if (response.Succeeded)
                {
                    model.Name = response.Data.Name;
                    // SystemId comes from the dialog parameter rather than the response, so the
                    // caller decides which system the permission is saved under.
                    model.SystemId = this.SystemId;
                    model.PermissionId = this.PermissionId;
                }
                else
                {
                    this._snackBar.Add(response.Messages.FirstOrDefault(), Severity.Error);
                    MudDialog.Cancel();
                }
            }
            else
            {
                model.SystemId = this.SystemId;
            }

        }

        private async Task AddUpdate()
        {
            // The validator is assigned by the component reference capture in BuildRenderTree, so
            // it exists once the form has rendered. Validate applies the FluentValidation rules to
            // model and shows any field messages.
            if (_fluentValidationValidator.Validate())
            {
                this._isLoading = true;

                // A tracking id is fetched on every save attempt and stored on the model just
                // before it is sent.
                model.TrackingId = await InternalAccountService.GetTrackingId();
                IResult response = await this.PermissionService.AddUpdate(model);
                if (response.Succeeded)
                {
                    // PermissionId is still the value set at load time here, so 0 reports creation
                    // and any other id reports an update.
                    this._snackBar.Add(model.PermissionId == 0 ? "Permission created!" : "Permission updated", Severity.Success);
                    MudDialog.Close(DialogResult.Ok(true));
                }
                else
                {
                    // On failure, the dialog stays open and shows the first server message, so the
                    // user can change the name and save again.
                    this._snackBar.Add(response.Messages.FirstOrDefault(), MudBlazor.Severity.Normal);
                }

                // Clearing the flag re-enables Save after a failed attempt.
                this._isLoading = false;
            }
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// This render tree is written by hand. Each sequence number must stay constant between
        /// renders and increase in source order, because Blazor's diffing matches nodes by these
        /// numbers. New nodes need numbers that keep that order.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "TitleContent", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.OpenComponent<MudText>(2);
                titleBuilder.AddAttribute(3, "Typo", Typo.h6);
                titleBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.OpenComponent<MudIcon>(5);
                    textBuilder.AddAttribute(6, "Icon", Icons.Material.Filled.LockPerson);
                    textBuilder.AddAttribute(7, "Class", "mr-3 mb-n1");
                    textBuilder.CloseComponent();
                    textBuilder.AddMarkupContent(8, " ");
                    textBuilder.AddContent(9, Title);
                }));
                titleBuilder.CloseComponent();
            }));
            builder.AddAttribute(10, "DialogContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<EditForm>(11);
                contentBuilder.AddAttribute(12, "Model", model);
                contentBuilder.AddAttribute(13, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenComponent<FluentValidationValidator>(14);
                    // This stores the rendered FluentValidationValidator instance so that
                    // AddUpdate can call Validate on it.
                    formBuilder.AddComponentReferenceCapture(15, value => _fluentValidationValidator = (FluentValidationValidator)value);
                    formBuilder.CloseComponent();
                    // The progress bar is rendered above the grid rather than in its place, so the
                    // name field stays visible during loading and saving.
                    if (_isLoading)
                    {
                        formBuilder.OpenComponent<MudProgressLinear>(16);
                        formBuilder.AddAttribute(17, "Color", Color.Primary);
                        formBuilder.AddAttribute(18, "Indeterminate", true);
                        formBuilder.AddAttribute(19, "Class", "my-7");
                        formBuilder.CloseComponent();
                    }
                    formBuilder.OpenComponent<MudGrid>(20);
                    formBuilder.AddAttribute(21, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<MudItem>(22);
                        gridBuilder.AddAttribute(23, "xs", 12);
                        gridBuilder.AddAttribute(24, "ChildContent", (RenderFragment)(itemBuilder =>
                        {
                            itemBuilder.OpenComponent<MudTextField<string>>(25);
                            // For points validation at model.Name, so the rule messages for Name
                            // appear under this field.
                            itemBuilder.AddAttribute(26, "For", (Expression<Func<string>>)(() => model.Name));
                            itemBuilder.AddAttribute(27, "Label", "Permission Name");
                            // Value and ValueChanged together form a two-way binding: each edit
                            // writes straight into model.Name, which AddUpdate then sends.
                            itemBuilder.AddAttribute(28, "Value", model.Name);
                            itemBuilder.AddAttribute(29, "ValueChanged", EventCallback.Factory.Create<string>(this, value => model.Name = value));
                            itemBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }));
                    formBuilder.CloseComponent();
                }));
                contentBuilder.CloseComponent();
            }));
            builder.AddAttribute(30, "DialogActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<MudButton>(31);
                // Cancel is never disabled, so the dialog can be dismissed even while a load or
                // save is in progress.
                actionsBuilder.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actionsBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(34, "Cancel");
                }));
                actionsBuilder.CloseComponent();
                actionsBuilder.AddMarkupContent(35, " ");
                actionsBuilder.OpenComponent<MudButton>(36);
                actionsBuilder.AddAttribute(37, "Color", Color.Primary);
                // Disabling Save while _isLoading is true blocks a second submit during an
                // in-flight save and any save before the permission has loaded.
                actionsBuilder.AddAttribute(38, "Disabled", _isLoading);
                actionsBuilder.AddAttribute(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddUpdate));
                actionsBuilder.AddAttribute(40, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.AddContent(41, "Save");
                }));
                actionsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
