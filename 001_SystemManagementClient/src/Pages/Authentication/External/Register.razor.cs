/*
 * Code-behind for the external account registration form. Submitting copies every form field into
 * a RegisterExternalUserCommand. On failure, all returned messages are shown in one error toast.
 * On success the flow matches sign-in: the token is stored, the auth state provider is notified
 * and the user is navigated to ReturnUrl or the root. The password and repeat-password fields each
 * have their own show/hide toggle.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SystemManagement.Application.Features.ExternalUser.Commands;
using SystemManagement.Application.Requests.Identity;
using SystemManagement.Client.Extensions;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Authentication.External;
public partial class Register
{
    [Inject] private ISnackbar? _toast { get; set; }
    [Inject] private ISystemService? _systemService { get; set; }
    [Inject] private IExternalAccountService? _externalAccountService { get; set; }
    [Inject] private AuthStateProvider? _authState { get; set; }
    [Inject] protected IDictionaryCultureService? _cultureService { get; set; }
    
    /// <summary>
    /// Form model, created up front so SubmitAsync can use it without a null check.
    /// </summary>
    private RegisterRequest? Request { get; set; } = new();
    [SupplyParameterFromQuery] private string? ReturnUrl { get; set; }

    protected override async Task OnInitializedAsync()
    {
        
    }

    [AllowAnonymous]
    protected async Task GetSiteSetting()
    {
    }

    private async Task GetLookupCollectionAsync()
    {
    }

    /// <summary>
    /// Controls only the main password field; its flag, input type and icon change together.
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

    /// <summary>
    /// Kept separate from TogglePasswordVisibility, so revealing one password field leaves the
    /// other hidden.
    /// </summary>
    private void ToggleRepeatPasswordVisibility()
    {
        if (_repeatPasswordVisibility)
        {
            _repeatPasswordVisibility = false;
            _repeatPasswordInput = InputType.Password;
            _repeatPasswordInputIcon = Icons.Material.Filled.VisibilityOff;
        }
        else
        {
            _repeatPasswordVisibility = true;
            _repeatPasswordInput = InputType.Text;
            _repeatPasswordInputIcon = Icons.Material.Filled.Visibility;
        }
    }

    public async Task SubmitAsync()
    {
        // Sends the form exactly as entered, including ConfirmPassword, DateOfBirth, Number,
        // RecordType and County.
        var result = await _externalAccountService!.Register(new RegisterExternalUserCommand
        {
            Email = Request!.Email,
            Password = Request.Password,
            ConfirmPassword = Request.ConfirmPassword,
            LastName = Request.LastName,
            DateOfBirth = Request.DateOfBirth,
            Number = Request.Number,
            RecordType = Request.RecordType,
            County = Request.County
        });
        if (!result.Succeeded)
        {
            // Unlike the login pages, every message is shown, joined with single spaces; for
            // example, messages "A" and "B" give the toast "A B".
            _toast!.Add(string.Join(" ", result.Messages), Severity.Error);
            return;
        }

        // Store the token, then notify the provider, then navigate; without a ReturnUrl the user
        // lands on the root.
        await _localStorage.SetItemAsync(StorageConstants.Tokens.AuthToken, result.Data.Token);
        await _authState!.StateChangedAsync();
        _navigationManager.NavigateTo(ReturnUrl ?? "/");
    }

}
