using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Microsoft.AspNetCore.Components.Authorization;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using Microsoft.AspNetCore.Components.Sections;
using static SystemManagement.Client.Extensions.HttpClientExtensions;
using static SystemManagement.Client.Extensions.JSRuntimeExtensions;
using static SystemManagement.Client.Extensions.BlazorInputFileExtension;
using static SystemManagement.Client.Extensions.MiscExtensions;


namespace SystemManagement.Client;

/// <summary>
/// Class-level using directives in a .cs file apply only to this file, not to the Razor components.
/// </summary>
[Authorize]
public class _Imports : ComponentBase
{
    /// <summary>
    /// These injected members are private, so nothing outside this class reads them.
    /// </summary>
    [Inject] private ClientInfrastructure.Interceptors.IHttpInterceptorManager _interceptor { get; set; } = null!;
    [Inject] private ClientInfrastructure.Authentication.AuthStateProvider _stateProvider { get; set; } = null!;
    [Inject] private Microsoft.JSInterop.IJSRuntime _jsRuntime { get; set; } = null!;
    [Inject] private Blazored.LocalStorage.ILocalStorageService _localStorage { get; set; } = null!;
    [Inject] private System.Net.Http.HttpClient _httpClient { get; set; } = null!;
    [Inject] private MudBlazor.IDialogService _dialogService { get; set; } = null!;
    [Inject] private MudBlazor.ISnackbar _snackBar { get; set; } = null!;
    [Inject] private Microsoft.AspNetCore.Authorization.IAuthorizationService _authorizationService { get; set; } = null!;
    [Inject] private Microsoft.AspNetCore.Components.NavigationManager _navigationManager { get; set; } = null!;
}
