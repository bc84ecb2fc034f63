/*
 * Validates a change-password form, checks the current user against the "IsInternal" policy, sends
 * the request through the account service, reports the result in a snackbar, then navigates to
 * ReturnUrl.
 */
using Blazored.FluentValidation;
using SystemManagement.Application.Requests.Authentication;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace SystemManagement.Client.Shared;

[Authorize]
public partial class NewPassword : ComponentBase
{

    private FluentValidationValidator _fluentValidationValidator;

    private ChangePasswordRequest _model { get; set; } = new ChangePasswordRequest();

    [Parameter]
    public string Title { get; set; } = "Change Password";

    [Parameter]
    public string ReturnUrl { get; set; } = string.Empty;


    private bool _isLoading { get; set; }


    [Inject] public IInternalAccountService InternalAccountService { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }

    public async Task ChangePassword()
    {

        // An invalid form returns here, before _isLoading is set, so the page stays put.
        var isValid = await _fluentValidationValidator.ValidateAsync();
        if (!isValid) return;

        _isLoading = true;

        var authState = await InternalAccountService.CurrentUser();
        // A failed policy check sends no request and shows no message, but the method still
        // reaches navigation below.
        var authResult = await _authorizationService.AuthorizeAsync(authState, "IsInternal");

        if (authResult.Succeeded)
        {
            var response = await InternalAccountService.ChangePassword(_model);

            if (response.Succeeded)
            {
                _snackBar.Add(response.Messages.FirstOrDefault(), MudBlazor.Severity.Success);
                // Only a successful change replaces the model, clearing the typed passwords;
                // errors keep them.
                Reset();
            }
            else
            {
                _snackBar.Add(response.Messages.FirstOrDefault(), MudBlazor.Severity.Error);
            }
        }
        _isLoading = false;
        // Runs after every validated attempt; the default empty ReturnUrl resolves to the app's
        // base address.
        NavigationManager.NavigateTo(ReturnUrl, false, false);
    }


    private void Reset() => _model = new ChangePasswordRequest();
}
