/*
 * Declares an authorized page routed at "/A" that renders only a static "Account" heading, with
 * its services supplied through property injection.
 */
using System.Net.Http;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;

namespace SystemManagement.Client.Pages;
/// <summary>
/// With no policy or roles given, any authenticated user satisfies this attribute.
/// </summary>
[Authorize]
[Route("/A")]
public class Account : ComponentBase
{
    #region Services

    /// <summary>
    /// Each [Inject] property is set by the container after construction and before lifecycle
    /// methods run; default! only silences the nullable warning.
    /// </summary>
    [Inject]
    private IHttpInterceptorManager _interceptor { get; set; } = default!;
    [Inject]
    private AuthStateProvider _stateProvider { get; set; } = default!;
    [Inject]
    private IJSRuntime _jsRuntime { get; set; } = default!;
    [Inject]
    private ILocalStorageService _localStorage { get; set; } = default!;
    [Inject]
    private HttpClient _httpClient { get; set; } = default!;
    [Inject]
    private IDialogService _dialogService { get; set; } = default!;
    [Inject]
    private ISnackbar _snackBar { get; set; } = default!;
    [Inject]
    private IAuthorizationService _authorizationService { get; set; } = default!;
    [Inject]
    private NavigationManager _navigationManager { get; set; } = default!;

    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers must stay fixed for each source position so the renderer can diff
        // frames between renders.
        builder.AddMarkupContent(0, "<h3>Account</h3>");
    }
}
