/*
 * Collects a YubiKey one-time password and completes sign-in by sending it, with the Email and
 * Password passed in as parameters, to the account service. MfaLogin checks the entered code, then
 * closes the dialog with the service result, or cancels it when none comes back.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Utilities;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Authentication.Internal
{
    [Authorize]
    public partial class MfaYubiKeyDialog
    {
        [Inject] private IInternalAccountService _accountService { get; set; }
        [Parameter] public string Email { get; set; }
        [Parameter] public string Password { get; set; }
        [Parameter] public MfaDataHelper MfaDataHelper { get; set; } = null;

        [CascadingParameter] private MudDialogInstance MudDialog { get; set; }

        private string _Otp { get; set; } = string.Empty;

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private async Task MfaLogin()
        {
            // An 11-character entry fails here: an error shows and the dialog stays open for a
            // retry, without calling the service.
            if (string.IsNullOrEmpty(_Otp) || _Otp.Length < 12)
            {
                _snackBar.Add("Enter a valid YubiKey one time password.", Severity.Error);

                return;
            }

            var result = await _accountService.YubikeyLogin(new LoginWithYubiKeyOtpCommand()
            {
                UserName = Email,
                Password = Password,
                Otp = _Otp,
            });

            // Cancelling rather than closing means the opener sees a cancelled dialog instead of a
            // login result.
            if (result == null)
            {
                _snackBar.Add("Unable to validate the yubi key one time password.", Severity.Error);
                MudDialog.Cancel();
                return;
            }

            MudDialog.Close(result);
        }
    }
}
