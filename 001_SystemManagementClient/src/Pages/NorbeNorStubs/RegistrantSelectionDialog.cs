/*
 * Drives registrant picking for a host component. SetRegistrantName fills a display label from a
 * registrant id and falls back to a prompt. SelectRegistrantFromDialog opens
 * SelectRegistrantDialog and reads the chosen id. It then fetches that registrant, gives it to the
 * owner's callback and updates the label before re-rendering the host.
 */
using MudBlazor;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Client.Shared.Dialogs;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;
using System;
using System.Threading.Tasks;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    public class RegistrantSelectionDialog
    {
        private StateComponentBase _host { get; set; }
        private IStubsRegistrantsService stubRegistrantService { get; set; }
        private IDialogService _dialogService { get; set; }
        /// <summary>
        /// Supplied by the owner to copy the picked registrant onto its own model. It is awaited
        /// before RegistrantName changes.
        /// </summary>
        private Func<StubsRegistrantResponse, Task> _setRegistration { get; set; }

        public string RegistrantName { get; set; }

        public RegistrantSelectionDialog(StateComponentBase host, IStubsRegistrantsService stubRegistrantService, IDialogService dialogService, Func<StubsRegistrantResponse, Task> setRegistration)
        {
            _host = host;
            this.stubRegistrantService = stubRegistrantService;
            _dialogService = dialogService;
            _setRegistration = setRegistration;
        }

        public async Task SetRegistrantName(int stubRegistrantId)
        {
            var registrantIResult = await stubRegistrantService.GetById(stubRegistrantId);
            // Only Data is checked, not Succeeded, so any result that carries data sets the name.
            if (registrantIResult != null && registrantIResult.Data != null)
                RegistrantName = registrantIResult.Data.LastFirstMiddle;
            else
                RegistrantName = "Select A Registrant";
        }

        public async Task SelectRegistrantFromDialog()
        {
            const string dialogTitle = "Select A Registrant";
            var parameters = new DialogParameters<SelectRegistrantDialog> { { x => x.Title, dialogTitle } };
            DialogOptions options = new() { MaxWidth = MaxWidth.ExtraLarge, FullWidth = true };

            var dialog = await _dialogService.ShowAsync<SelectRegistrantDialog>(dialogTitle, parameters, options);
            var dialogResult = await dialog.Result;
            if (!dialogResult.Canceled)
            {
                // The cast expects the dialog to return a boxed int, and any other type throws
                // InvalidCastException.
                var registrantId = (int)dialogResult.Data;

                var registrantIResult = await stubRegistrantService.GetById(registrantId);
                // When the lookup fails, neither the callback nor the name changes.
                if (registrantIResult != null && registrantIResult.Succeeded)
                {
                    // set the view component to use the new registere and also add or update the details in the new object by ID
                    await _setRegistration(registrantIResult.Data);
                    RegistrantName = registrantIResult.Data.LastFirstMiddle;
                }
                // Re-renders after any pick that was not cancelled, even when the lookup failed.
                _host.StateHasChanged();
            }
        }
    }
}
