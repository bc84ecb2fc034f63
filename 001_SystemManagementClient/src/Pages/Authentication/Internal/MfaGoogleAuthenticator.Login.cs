/*
 * Shows a dialog that checks a Google Authenticator code for the user named by Email and Password
 * and hands back a token. OnParametersSetAsync loads the setup data for that Email into _Setup,
 * and while it waits _isLoading swaps the content for a progress bar. BuildRenderTree then draws
 * the code field, plus the QR code and manual code for a new setup only. The Login button runs
 * MfaLogin, which sends the typed code with the credentials and either closes the dialog with the
 * token or cancels it.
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
    public partial class MfaGoogleAuthenticator : ComponentBase
    {
        /// <summary>
        /// Written as raw markup just before the dialog; these class names must match the class
        /// attributes on the QR wrapper, the titles and the manual code block further down.
        /// </summary>
        private const string DialogStyles =
            "<style>\n" +
            "    .qrCodeImage {\n        text-align: center;\n    }\n\n" +
            "    .qrCodeSetupCodeTitle {\n        text-align: left;\n        font-weight: bold;\n    }\n\n" +
            "    .qrCodeSetupCode {\n        text-align: left;\n    }\n" +
            "</style>\n";

        [Inject] private NavigationManager _navManager { get; set; } = default!;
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
        /// Email is the key for the setup lookup and, with Password, fills the user name and
        /// password of the login command.
        /// </summary>
        [Parameter] public string Email { get; set; }
        [Parameter] public string Password { get; set; }
        [Parameter] public MfaDataHelper MfaDataHelper { get; set; }

        [CascadingParameter]
        private MudDialogInstance MudDialog { get; set; } = default!;

        /// <summary>
        /// True only while the setup request is pending; while it is set, the dialog content holds
        /// just the loading text and bar.
        /// </summary>
        private bool _isLoading { get; set; }

        private string _VerificationCode { get; set; } = string.Empty;

        /// <summary>
        /// Stays null until a setup request succeeds with data; a null value hides the QR section
        /// but still lets the user enter a code.
        /// </summary>
        private GoogleAuthenticatorSetupResponse _Setup { get; set; }

        /// <summary>
        /// Runs whenever parameters are set, so a new Email fetches the setup again. If the call
        /// does not finish at once, Blazor renders the loading view when it yields and renders
        /// again after _isLoading is cleared.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            _isLoading = true;

            var setupResult = await _accountService.GetGoogleAuthenticatorSetup(Email);
            // A null result, a failed result or missing data all leave _Setup as it was, so the
            // form still renders without setup details.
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

        /// <summary>
        /// Bound to the Login button; the dialog stays open only when the code is empty, and every
        /// other path ends it.
        /// </summary>
        private async Task MfaLogin()
        {
            // Catches the initial empty value, so no request goes out until something is typed;
            // whitespace still passes.
            if (string.IsNullOrEmpty(_VerificationCode))
            {
                _snackBar.Add($"Enter a valid google authentication code.", Severity.Error);
                return;
            }

            var _token = await _accountService.GoogleAuthenticatorLogin(new LoginWithGoogleAuthenticatorCommand(){GoogleCode = _VerificationCode,UserName = Email,Password = Password});
            // A null token counts as a rejected code; the dialog is cancelled instead of staying
            // open for another try, so the caller sees a cancelled result.
            if (_token is null)
            {
                _snackBar.Add($"Unable to validate the google verification code.", Severity.Error);
                MudDialog.Cancel();
                return;
            }
                

            // The token becomes the dialog's result data for whoever opened it.
            MudDialog.Close<string>(_token);
        }

        /// <summary>
        /// Sequence numbers are fixed literals rising in code order, 0 to 55 here, so the diff can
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
                    text.AddMarkupContent(9, " Google Multifactor Authentication ");
                }));
                title.CloseComponent();
            }));

            builder.AddAttribute(10, "DialogContent", (RenderFragment)(content =>
            {
                // Returning early skips the whole form until loading ends.
                if (_isLoading)
                {
                    content.AddMarkupContent(11, "<div>Loading Google Authenticator MFA Verification...</div>");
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
                        // An existing enrollment gets only the code field; the QR image and manual
                        // code show only when the response marks a new setup.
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
                                item.AddAttribute(32, "Alt", "Google Authenticator QR Code");
                                item.CloseComponent();
                                item.CloseElement();
                                item.AddMarkupContent(33, "<div class=\"qrCodeSetupCodeTitle\">Manual Setup Code:</div>");
                                item.OpenElement(34, "div");
                                item.AddAttribute(35, "class", "qrCodeSetupCode");
                                item.AddContent(36, _Setup.ManualEntryCode);
                                item.CloseElement();
                            }));
                            grid.CloseComponent();
                        }

                        grid.OpenComponent<MudItem>(37);
                        grid.AddAttribute(38, "xs", 12);
                        grid.AddAttribute(39, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MudTextField<string>>(40);
                            // The For expression ties the field to _VerificationCode for form
                            // validation; the value itself moves through Value and ValueChanged
                            // below.
                            item.AddAttribute(41, "For", (Expression<Func<string>>)(() => _VerificationCode));
                            item.AddAttribute(42, "Label", "Google Authenticator Code");
                            item.AddAttribute(43, "Value", _VerificationCode);
                            // Creating the callback with this as receiver re-renders the component
                            // after each change, keeping Value in step with _VerificationCode.
                            item.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _VerificationCode = value; }));
                            item.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    form.CloseComponent();
                }));
                content.CloseComponent();
            }));

            builder.AddAttribute(45, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudButton>(46);
                actions.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                actions.AddAttribute(48, "ChildContent", (RenderFragment)(label => label.AddContent(49, "Cancel")));
                actions.CloseComponent();
                actions.AddMarkupContent(50, "\n");
                actions.OpenComponent<MudButton>(51);
                actions.AddAttribute(52, "Color", Color.Primary);
                actions.AddAttribute(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MfaLogin));
                actions.AddAttribute(54, "ChildContent", (RenderFragment)(label => label.AddContent(55, "Login")));
                actions.CloseComponent();
            }));

            builder.CloseComponent();
        }
    }
}
