/*
 * Shows a dialog that checks a Microsoft Authenticator code for the user named by Email and
 * Password and returns a token to the caller. OnParametersSetAsync loads setup data for that Email
 * into _Setup, with _isLoading showing a progress bar meanwhile. BuildRenderTree draws the code
 * field and, for a new setup, a QR image only, with no manual setup code. MfaLogin posts the typed
 * code with the credentials and closes the dialog with the token, or cancels it when no token
 * comes back.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using MudBlazor.Utilities;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Application.Utilities;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using System.Linq.Expressions;
using System.Net.Http;

namespace SystemManagement.Client.Pages.Authentication.Internal
{
    [Authorize]
    public partial class MfaMicrosoftAuthenticator : ComponentBase
    {
        /// <summary>
        /// Inserted as markup ahead of the dialog; the two classes style the QR image wrapper and
        /// the setup title drawn below.
        /// </summary>
        private const string DialogStyles =
            "<style>\n" +
            "    .qrCodeImage {\n        text-align: center;\n    }\n\n" +
            "    .qrCodeSetupCodeTitle {\n        text-align: left;\n        font-weight: bold;\n    }\n\n" +
            "</style>\n";

        [Inject] private IInternalAccountService _accountService { get; set; } = default!;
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
        /// Email drives the setup lookup, and together with Password becomes the user name and
        /// password sent in the login command.
        /// </summary>
        [Parameter] public string Email { get; set; }
        [Parameter] public string Password { get; set; }
        [Parameter] public MfaDataHelper MfaDataHelper { get; set; }

        /// <summary>
        /// Provided by the hosting dialog; calling Cancel or Close on it ends the dialog and sets
        /// what the caller receives.
        /// </summary>
        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// While true, the dialog content is only the loading text and progress bar, and no form is
        /// built.
        /// </summary>
        private bool _isLoading { get; set; }

        private string _VerificationCode { get; set; } = string.Empty;

        /// <summary>
        /// Remains null after a failed lookup, which hides the QR image but still allows a code to
        /// be typed.
        /// </summary>
        private MicrosoftAuthenticatorSetupResponse _Setup { get; set; }

        /// <summary>
        /// Fires on every parameter set, so the setup is requested again whenever Email changes;
        /// the loading view appears once the awaited call yields.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            _isLoading = true;

            var setupResult = await _accountService.GetMicrosoftAuthenticatorSetup(Email);
            // Failure in any form, whether a null result, an unsuccessful one or empty data,
            // leaves _Setup untouched instead of raising an error.
            if (setupResult is not null && setupResult.Succeeded && setupResult.Data is not null)
            {
                _Setup = setupResult.Data;
            }

            _isLoading = false;
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }

        private async Task MfaLogin()
        {
            // Blocks the request while the field is still at its initial empty value; the dialog
            // stays open so the user can type a code.
            if (string.IsNullOrEmpty(_VerificationCode))
            {
                _snackBar.Add($"Enter a valid microsoft authentication code.", Severity.Error);
                return;
            }

            var _token = await _accountService.MicrosoftAuthenticatorLogin(new LoginWithMicrosoftAuthenticatorCommand(){MicrosoftCode = _VerificationCode,UserName = Email,Password = Password});
            // No token means the code was not accepted; the dialog is cancelled at once, so the
            // caller gets a cancelled result rather than a retry.
            if (_token is null)
            {
                _snackBar.Add($"Unable to validate the microsoft verification code.", Severity.Error);
                MudDialog.Cancel();
                return;
            }
                

            // Passes the token back as the dialog result.
            MudDialog.Close<string>(_token);
        }

        /// <summary>
        /// Sequence numbers run 0 to 51 as fixed literals in code order; they let the renderer
        /// match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, DialogStyles);
            builder.OpenComponent<MudDialog>(1);

            builder.AddAttribute(2, "TitleContent", (RenderFragment)(title =>
            {
                title.OpenComponent<MudText>(3);
                title.AddAttribute(4, "Typo", Typo.h6);
                title.AddAttribute(5, "ChildContent", (RenderFragment)(text =>
                {
                    text.OpenComponent<MudIcon>(6);
                    text.AddAttribute(7, "Icon", Icons.Material.Filled.Lock);
                    text.AddAttribute(8, "Class", "mr-3 mb-n1");
                    text.CloseComponent();
                    text.AddMarkupContent(9, " Microsoft Multifactor Authentication ");
                }));
                title.CloseComponent();
            }));

            builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
            {
                if (_isLoading)
                {
                    content.AddMarkupContent(11, "<div>Loading Microsoft Authenticator MFA Verification...</div>");
                    content.OpenComponent<MudProgressLinear>(12);
                    content.AddAttribute(13, "Color", Color.Primary);
                    content.AddAttribute(14, "Indeterminate", true);
                    content.AddAttribute(15, "Class", "my-7");
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<EditForm>(16);
                content.AddAttribute(17, "Model", _VerificationCode);
                content.AddAttribute(18, "ChildContent", (RenderFragment<EditContext>)(context => form =>
                {
                    form.OpenComponent<MudGrid>(19);
                    form.AddAttribute(20, "ChildContent", (RenderFragment)(grid =>
                    {
                        // The QR image shows only for a new setup; an already enrolled user sees
                        // just the code field.
                        if (_Setup is not null && _Setup.IsNewSetup)
                        {
                            grid.OpenComponent<MudItem>(21);
                            grid.AddAttribute(22, "xs", 12);
                            grid.AddAttribute(23, "ChildContent", (RenderFragment)(item =>
                            {
                                item.AddMarkupContent(24, "<div class=\"qrCodeSetupCodeTitle\">Setup QR Code:</div>");
                                item.OpenElement(25, "div");
                                item.AddAttribute(26, "class", "qrCodeImage");
                                item.OpenComponent<MudImage>(27);
                                item.AddAttribute(28, "Src", _Setup.BarcodeImageUrl);
                                item.AddAttribute(29, "ObjectFit", ObjectFit.Cover);
                                item.AddAttribute(30, "Height", 200);
                                item.AddAttribute(31, "Width", 200);
                                item.AddAttribute(32, "Alt", "Microsoft Authenticator QR Code");
                                item.CloseComponent();
                                item.CloseElement();
                            }));
                            grid.CloseComponent();
                        }

                        grid.OpenComponent<MudItem>(33);
                        grid.AddAttribute(34, "xs", 12);
                        grid.AddAttribute(35, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudTextField<string>>(36);
                            // Points form validation at _VerificationCode, while the typed text
                            // itself flows through Value and ValueChanged.
                            item.AddAttribute(37, "For", (Expression<Func<string>>)(() => _VerificationCode));
                            item.AddAttribute(38, "Label", "Microsoft Authenticator Code");
                            item.AddAttribute(39, "Value", _VerificationCode);
                            // Each keystroke change updates _VerificationCode and, since the
                            // callback targets this component, triggers a re-render.
                            item.AddAttribute(40, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _VerificationCode = value; }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));

            builder.AddAttribute(41, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(42);
                // Cancel ends the dialog without a token, the same outcome the caller sees for a
                // rejected code.
                actions.AddAttribute(43, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(44, "ChildContent", (RenderFragment)(label => label.AddContent(45, "Cancel")));
                actions.CloseComponent();
                actions.AddMarkupContent(46, "\n");
                actions.OpenComponent<MudButton>(47);
                actions.AddAttribute(48, "Color", Color.Primary);
                actions.AddAttribute(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MfaLogin));
                actions.AddAttribute(50, "ChildContent", (RenderFragment)(label => label.AddContent(51, "Login")));
                actions.CloseComponent();
            }));

            builder.CloseComponent();
        }
    }
}
