using System.ComponentModel.DataAnnotations;
using Blazored.LocalStorage;
using CodeBeam.MudBlazor.Extensions.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using SystemManagement.Application.Requests.Identity;
using SystemManagement.Client.Extensions;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.ErrorHandler;
using SystemManagement.ClientInfrastructure.Services.Interfaces;

namespace SystemManagement.Client.Pages.Authentication.Internal;

public partial class Login
{
    [Inject] protected ILocalStorageService? LocalStorageService { get; set; }
    [Inject] private ISnackbar? _toast { get; set; }
    [Inject] private IInternalAccountService? _InternalAccountService { get; set; }
    [Inject] private AuthStateProvider? _authState { get; set; }
    [Inject] private NavigationManager? _navigationManager { get; set; }
    [Inject] protected IDictionaryCultureService? _cultureService { get; set; }
    
    /// <summary>
    /// Created up front so form bindings never see a null request.
    /// </summary>
    public LoginRequest? Request { get; set; } = new();

    /// <summary>
    /// Filled from the query string key "ReturnUrl"; null when the key is absent.
    /// </summary>
    [SupplyParameterFromQuery] private string? ReturnUrl { get; set; }

    /// <summary>
    /// The flag, input type and icon change together, so the icon always matches whether the
    /// password is shown. Hidden shows VisibilityOff; shown shows Visibility.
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
