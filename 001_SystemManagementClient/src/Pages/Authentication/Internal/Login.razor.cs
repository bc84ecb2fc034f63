/*
 * Handles the internal sign-in form. SubmitAsync sends the entered email and password to the
 * internal account service. A plain success yields a token directly. A failure marked as needing
 * MFA opens a second-factor dialog chosen by MFA type, and the token comes from that dialog
 * instead. Any token is stored in local storage, the auth state provider is notified, and the page
 * navigates to the return URL; otherwise the service's first message is shown as an error toast.
 */
using System.ComponentModel.DataAnnotations;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SystemManagement.Application.Features.InternalUser;
using SystemManagement.Application.Features.InternalUser.Commands;
using SystemManagement.Application.Requests.Identity;
using SystemManagement.Application.Utilities;
using SystemManagement.Client.Extensions;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Authentication.Internal;

public partial class Login
{
    /// <summary>
    /// These injected services are declared nullable, but SubmitAsync dereferences them with !, so
    /// it relies on every one of them having been injected.
    /// </summary>
    [Inject] protected ILocalStorageService? LocalStorageService { get; set; }
    [Inject] private ISnackbar? _toast { get; set; }
    [Inject] private IInternalAccountService? _InternalAccountService { get; set; }
    [Inject] private AuthStateProvider? _authState { get; set; }
    [Inject] protected IDictionaryCultureService? _cultureService { get; set; }
    
    public LoginRequest? Request { get; set; } = new();

    /// <summary>
    /// Bound from the ReturnUrl query-string parameter; when it is absent, a successful login goes
    /// to the root path.
    /// </summary>
    [SupplyParameterFromQuery] private string? ReturnUrl { get; set; }

    /// <summary>
    /// Switches between a masked input with the VisibilityOff icon and a plain-text input with the
    /// Visibility icon, keeping the flag, input type and icon in step.
    /// </summary>
    private void TogglePasswordVisibility()
    {
        if (_passwordVisibility)
        {
            _passwordVisibility = false;
            _passwordInput = InputType.Password;
            _passwordInputIcon = Icons.Material.Filled.VisibilityOff;
        }
        else
        {
            _passwordVisibility = true;
            _passwordInput = InputType.Text;
            _passwordInputIcon = Icons.Material.Filled.Visibility;
        }
    }

    public async Task SubmitAsync()
    {
        // The email field is sent as the command's Username.
        var result = await _InternalAccountService!.Login(new LoginInternalUserCommand { Username = Request!.Email, Password = Request.Password });
        var message = result.Messages.FirstOrDefault() ?? string.Empty;
        // The token is only read on success, so a failed result leaves it null unless the MFA path
        // below supplies one.
        var token = result.Succeeded ? result.Data?.Token : null;

        // An account with MFA on fails with the NEED_MFA marker followed by its MFA type and flag;
        // the secret's type names the dialog that asks for the second factor and returns the token.
        if (!result.Succeeded && message.StartsWith(InternalUserConstants.NEED_MFA))
        {
            var mfaDataHelper = new MfaDataHelper(message.Substring(InternalUserConstants.NEED_MFA.Length));
            var parameters = new DialogParameters
            {
                { "Email", Request.Email },
                { "Password", Request.Password },
                { "MfaDataHelper", mfaDataHelper }
            };
            var options = new DialogOptions { MaxWidth = MaxWidth.Small, FullWidth = true };
            // Google and Microsoft types get their own dialogs; any other type falls through to
            // the YubiKey dialog.
            var dialog = mfaDataHelper.Type switch
            {
                InternalUserMfaEnums.MfaTypes.GoogleAuthenticator => await _dialogService.ShowAsync<MfaGoogleAuthenticator>("Google Authenticator", parameters, options),
                InternalUserMfaEnums.MfaTypes.MicrosoftAuthenticator => await _dialogService.ShowAsync<MfaMicrosoftAuthenticator>("Microsoft Authenticator", parameters, options),
                _ => await _dialogService.ShowAsync<MfaYubiKeyDialog>("YubiKey", parameters, options)
            };
            var dialogResult = await dialog.Result;
            // The dialogs report their own failures.
            if (dialogResult is null || dialogResult.Canceled || dialogResult.Data is not string mfaToken)
            {
                return;
            }
            token = mfaToken;
        }

        // Reached both for an ordinary failure and for a success with no token, and the toast may
        // then be empty.
        if (string.IsNullOrEmpty(token))
        {
            _toast!.Add(message, Severity.Error);
            return;
        }

        // The token is stored first, then the auth state provider is notified, and only then does
        // the page navigate.
        await LocalStorageService!.SetItemAsync(StorageConstants.Tokens.AuthToken, token);
        await _authState!.StateChangedAsync();
        _navigationManager.NavigateTo(ReturnUrl ?? "/");
    }

    [AllowAnonymous]
    protected async Task GetSiteSetting()
    {
    }

    [AllowAnonymous]
    protected override async Task OnInitializedAsync()
    {
        
    }

    [AllowAnonymous]
    protected async Task SetDefaultTenant()
    {
    }
}
