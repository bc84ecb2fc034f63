/*
 * Backs a dialog that creates or edits a stub voter alert. Each time parameters are set, LoadData
 * rebuilds the model: it copies fields from the service result when StubVoterAlertId is nonzero,
 * or gives a new alert a fresh GUID. The lazily built CountyProvider and RegistrantSelectionDialog
 * share this component as host and keep the displayed registrant and county in step with the
 * model. Picking a registrant writes its id, name and county onto the model through a callback.
 * Save validates the form, sends the model to the service and closes the dialog only on success.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.Application.Features.StubsVoterAlerts.Commands;
using SystemManagement.Application.Responses.Organization;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.Client.Shared.Dialogs;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using System;
using System.Threading.Tasks;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    [Authorize]
    public partial class AddEditStubVoterAlert : StateComponentBase
    {
        /// <summary>
        /// Save calls ValidateAsync on this with no null check, so it must be assigned before Save
        /// can run.
        /// </summary>
        private FluentValidationValidator _fluentValidationValidator = null!;

        #region jsinterop

        [Parameter]
        public string Title { get; set; }

        #endregion jsinterop

        [Inject]
        public IStubsVoterAlertsService StubsVoterAlertsService { get; set; }

        [Inject]
        public IOrganizationService OrganizationService { get; set; }

        [Inject]
        public IStubsRegistrantsService StubsRegistrantsService { get; set; }

        private CountyProvider _countyProvider;

        private RegistrantSelectionDialog _RegistrantSelectionDialog;

        private bool _isLoading = true;

        /// <summary>
        /// Placeholder only, because LoadData replaces it with a new command every time it runs.
        /// </summary>
        private AddUpdateStubsVoterAlertsCommand model = new AddUpdateStubsVoterAlertsCommand(0, 0, 0, string.Empty, string.Empty);

        [Parameter]
        public int StubVoterAlertId { get; set; }

        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = null!;

        private CountyProvider CountyProvider
        {
            get
            {
                // Created on first use so that the injected OrganizationService is set by then.
                return _countyProvider ??= new CountyProvider(this, OrganizationService);
            }
        }

        private RegistrantSelectionDialog RegistrantSelectionDialog
        {
            get
            {
                // The callback sets registrant fields first and resolves the county afterwards.
                // CountyId is read only after SetSelectedOrganizationId has finished, because that
                // call may fall back to an external-name lookup or to the first loaded county.
                // CountyExternalName keeps the registrant's own county text even when the id comes
                // from one of those fallbacks.
                return _RegistrantSelectionDialog ??= new RegistrantSelectionDialog(this, StubsRegistrantsService, _dialogService, async (StubsRegistrantResponse stubsRegistrantResponse) =>
                {
                    model.RegistrantId = stubsRegistrantResponse.Id;
                    model.RegistrantLastFirstMiddle = stubsRegistrantResponse.LastFirstMiddle;
                    await CountyProvider.SetSelectedOrganizationId(stubsRegistrantResponse.County);
                    model.CountyId = CountyProvider.SelectedCountyId;
                    model.CountyExternalName = stubsRegistrantResponse.County;
                });
            }
        }

        /// <summary>
        /// Runs on every parameter update, so any change to StubVoterAlertId reloads the alert and
        /// drops unsaved edits.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            _isLoading = true;

            // Starting from a fresh command keeps fields from a previously loaded alert from
            // leaking into this one.
            model = new AddUpdateStubsVoterAlertsCommand(0, 0, 0, string.Empty, string.Empty);

            if (StubVoterAlertId != 0)
            {
                var voterAlertResult = await StubsVoterAlertsService.GetById(StubVoterAlertId);
                // On failure the first message is shown and the dialog is cancelled, and
                // _isLoading is left true.
                if (!voterAlertResult.Succeeded)
                {
                    _snackBar.Add(voterAlertResult.Messages.FirstOrDefault(), Severity.Error);
                    MudDialog.Cancel();
                    return;
                }

                model.Id = voterAlertResult.Data.Id;
                model.RegistrantId = voterAlertResult.Data.RegistrantId;
                model.CountyId = voterAlertResult.Data.CountyId;
                model.AlertTrigger = voterAlertResult.Data.AlertTrigger;
                model.UniqueIdentifier = voterAlertResult.Data.UniqueIdentifier;
                model.CountyExternalName = voterAlertResult.Data.CountyExternalName;
                model.RegistrantLastFirstMiddle = voterAlertResult.Data.RegistrantLastFirstMiddle;
            }
            else
            {
                // A new alert keeps Id 0 and gets its identifier here rather than from the
                // service.
                model.UniqueIdentifier = Guid.NewGuid().ToString();
                model.CountyExternalName = "";
            }

            // For a new alert RegistrantId is 0, so the lookup for id 0 normally falls back to the
            // "Select A Registrant" label.
            await RegistrantSelectionDialog.SetRegistrantName(model.RegistrantId);
            // Sets the id directly, with no lookup, because the loaded alert already carries a
            // county id.
            CountyProvider.SelectedCountyId = model.CountyId;

            _isLoading = false;
        }

        private async Task Save()
        {
            // An invalid form returns before _isLoading is set, so the form stays editable.
            if (!await _fluentValidationValidator.ValidateAsync())
                return;
            _isLoading = true;

            var saveResult = await StubsVoterAlertsService.Save(model);
            if (saveResult.Succeeded)
            {
                // Closing with Ok(true) tells whoever opened the dialog that a save succeeded,
                // while a failure leaves the dialog open.
                MudDialog.Close(DialogResult.Ok(true));
                _snackBar.Add("The stub voter alert data has been saved.", Severity.Success);
            }
            else
                _snackBar.Add("An error occurred saving the stub voter alert.", Severity.Error);

            _isLoading = false;
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }
    }
}
