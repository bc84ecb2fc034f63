/*
 * Renders a page, open only to authorized users, that shows a single "Test" heading, built
 * directly in BuildRenderTree. It declares injected services for HTTP, authentication state, JS
 * interop, local storage, dialogs and snackbars, but its markup reads none of them.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http;
using Microsoft.JSInterop;
using Blazored.LocalStorage;
using MudBlazor;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Interceptors;
using Microsoft.AspNetCore.Authorization;

namespace SystemManagement.Client.Pages;

[Authorize]
public class Test : ComponentBase
{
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
    /// Emits static markup, so the page has no state and nothing to load before rendering.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Test</h3>");
    }
}
