/*
 * Backs a MudBlazor dialog that adds or edits an internal setting for one system. Each time
 * parameters are set, it first checks page permissions and navigates to the settings list if
 * create, edit and disable are all denied. It then loads the value types and either fetches the
 * existing setting or fills in defaults. Save runs FluentValidation, attaches a tracking id and
 * closes the dialog with an Ok result when the service succeeds.
 */
using Blazored.FluentValidation;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Features.InternalSettings.Commands;
using SystemManagement.Application.Responses.ValueTypes;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using SystemManagement.ClientInfrastructure.Authentication;

namespace SystemManagement.Client.Pages.InternalSettings
{
    [Authorize]
    public partial class AddEditInternalSettingDialog
    {
        /// <summary>
        /// Starts true so the view can show a loading state before LoadData finishes; Save also
        /// sets it while the request is running.
        /// </summary>
        private bool _isLoading = true;

        [Parameter] public string Title { get; set; }

        [Parameter] public int SystemId { get; set; }

        [Parameter] public int SettingId { get; set; }

        [Inject] public IInternalSettingService SettingService { get; set; }
        [Inject] public IValueTypeService TypeService { get; set; }
        [Inject] public IInternalAccountService InternalAccountService { get; set; }
        [Inject] private IPagePermissionService PagePermissionsService { get; set; }

        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        private FluentValidationValidator _fluentValidationValidator;

        private List<GetValueTypeResponse> DataTypes { get; set; } = new();

        /// <summary>
        /// Gives the form a non-null model to bind to before the parameters arrive; LoadData
        /// replaces it.
        /// </summary>
        private AddUpdateInternalSettingsCommand model = new AddUpdateInternalSettingsCommand(0, string.Empty, string.Empty, 0, null, true, true, null);

        protected override async Task OnParametersSetAsync()
        {
            await GetPagePermissions();
            await LoadData();
        }

        private async Task GetPagePermissions()
        {
            await PagePermissionsService.GetPagePermissions("Internal System Settings");

            if (!PagePermissionsService.Permissions.AllowCreate && !PagePermissionsService.Permissions.AllowEdit &&
                !PagePermissionsService.Permissions.AllowDisable)
            {
                _navigationManager.NavigateTo("/InternalSettings");
            }
        }

        private async Task LoadData()
        {
            _isLoading = true;
            var types = await TypeService.GetAll();
            DataTypes = types.Data;

            // Rebuilt on every parameter set so that values from a setting shown earlier do not
            // carry over into this one.
            model = new AddUpdateInternalSettingsCommand(0, string.Empty, string.Empty, SystemId, null, true, true, null);
            // A SettingId of zero means a new setting; any other value loads that setting from the
            // service.
            if (SettingId != 0)
            {
                var result = await SettingService.GetById(SettingId);
                // On failure this shows the first message, or null if there is none, cancels the
                // dialog and skips the rest of the load.
                if (!result.Succeeded)
                {
                    _snackBar.Add(result.Messages.FirstOrDefault(), Severity.Error);
                    MudDialog.Cancel();
                    return;
                }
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
                // Defaults the type to the first value type returned, so types with ids 3 and 5
                // give TypeId 3; with an empty list, TypeId keeps its constructor value.
                var type = DataTypes.FirstOrDefault();
                if (type != null) model.TypeId = type.Id;
            }

            _isLoading = false;
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private async Task Save()
        {
            // Runs the form's validation rules; when they fail, nothing is sent and the dialog
            // stays open.
            if (_fluentValidationValidator.Validate())
            {
                _isLoading = true;
                model.TrackingId = await InternalAccountService.GetTrackingId();
                var response = await SettingService.Save(model);
                if (response.Succeeded)
                {
                    // Ok(true) tells the code awaiting this dialog that the save succeeded.
                    MudDialog.Close(DialogResult.Ok(true));
                    _snackBar.Add("The system setting data has been saved.", Severity.Success);
                }
                else
                {
                    _snackBar.Add("An error occurred saving the system settings.", Severity.Error);
                }

                _isLoading = false;
            }
        }
    }
}
