/*
 * Code-behind for the external account sign-in form. It handles the password show/hide toggle and
 * the submit path, which sends the email and password to the external account service. On success
 * it stores the returned token, tells the auth state provider the state changed and navigates on.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SystemManagement.Application.Features.ExternalUser.Commands;
using SystemManagement.Application.Requests.Identity;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Authentication.External;

public partial class Login
{
    [Inject] protected ILocalStorageService? LocalStorageService { get; set; }
    [Inject] private ISnackbar? _toast { get; set; }
    [Inject] private IExternalAccountService? _externalAccountService { get; set; }
    [Inject] private AuthStateProvider? _authState { get; set; }
    [Inject] protected IDictionaryCultureService? _cultureService { get; set; }

    /// <summary>
    /// The form model; it starts as a new instance, so SubmitAsync dereferences it without a null
    /// check.
    /// </summary>
    private LoginRequest? Request { get; set; } = new();
    /// <summary>
    /// Read from the ReturnUrl query-string value when present.
    /// </summary>
    [SupplyParameterFromQuery] private string? ReturnUrl { get; set; }

    /// <summary>
    /// Flips together the visibility flag, the input type and the icon; while the password is
    /// hidden, the icon shows VisibilityOff.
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

    private async Task SubmitAsync()
    {
        // The email field is sent as the Username of the login command.
        var result = await _externalAccountService!.Login(new LoginExternalUserCommand { Username = Request!.Email, Password = Request.Password });
        if (!result.Succeeded)
        {
            // Only the first failure message is shown, or an empty toast when there are none.
            _toast!.Add(result.Messages.FirstOrDefault() ?? string.Empty, Severity.Error);
            return;
        }

        // The token is written before the state-changed notification, which comes before
        // navigation; without a ReturnUrl the user goes to the root.
        await LocalStorageService!.SetItemAsync(StorageConstants.Tokens.AuthToken, result.Data.Token);
        await _authState!.StateChangedAsync();
        _navigationManager.NavigateTo(ReturnUrl ?? "/");
    }
}
