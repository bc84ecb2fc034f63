/*
 * Builds the root render tree in code rather than markup. A Router finds routable components in
 * the Program assembly. Each matched route goes through AuthorizeRouteView with MainLayout as its
 * default layout, so pages that carry authorization attributes are checked against the current
 * authentication state. While that check is pending, a plain loading text renders; when it fails,
 * nothing renders and the user is sent to admin/login. Addresses that match no route render a
 * fixed message inside NotFoundLayout.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using SystemManagement.Client.Shared;
using SystemManagement.ClientInfrastructure.Authentication;

namespace SystemManagement.Client;

[Authorize]
public class App : ComponentBase
{
    [Inject] private ClientInfrastructure.Interceptors.IHttpInterceptorManager _interceptor { get; set; } = null!;
    [Inject] private AuthStateProvider _stateProvider { get; set; } = null!;
    [Inject] private IJSRuntime _jsRuntime { get; set; } = null!;
    [Inject] private Blazored.LocalStorage.ILocalStorageService _localStorage { get; set; } = null!;
    [Inject] private System.Net.Http.HttpClient _httpClient { get; set; } = null!;
    [Inject] private MudBlazor.IDialogService _dialogService { get; set; } = null!;
    [Inject] private MudBlazor.ISnackbar _snackBar { get; set; } = null!;
    [Inject] private IAuthorizationService _authorizationService { get; set; } = null!;
    /// <summary>
    /// Used only by the NotAuthorized fragment to redirect to the login page.
    /// </summary>
    [Inject] private NavigationManager _navigationManager { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals that Blazor's diffing uses to match output between
        // renders, so each must stay unique and constant for its source position.
        builder.OpenComponent<Router>(0);
        builder.AddComponentParameter(1, nameof(Router.AppAssembly), typeof(Program).Assembly);
        builder.AddAttribute(2, nameof(Router.Found), (RenderFragment<RouteData>)(routeData => routeBuilder =>
        {
            routeBuilder.OpenComponent<AuthorizeRouteView>(3);
            routeBuilder.AddComponentParameter(4, nameof(AuthorizeRouteView.RouteData), routeData);
            routeBuilder.AddComponentParameter(5, nameof(AuthorizeRouteView.DefaultLayout), typeof(MainLayout));
            // The fragment adds no markup and calls NavigateTo every time it renders; the relative
            // path "admin/login" is resolved against the app's base URI.
            routeBuilder.AddAttribute(6, nameof(AuthorizeRouteView.NotAuthorized),
                (RenderFragment<AuthenticationState>)(context => notAuthorizedBuilder => _navigationManager.NavigateTo("admin/login")));
            routeBuilder.AddAttribute(7, nameof(AuthorizeRouteView.Authorizing),
                (RenderFragment)(authorizingBuilder => authorizingBuilder.AddMarkupContent(8, "loading...")));
            routeBuilder.CloseComponent();
        }));
        builder.AddAttribute(9, nameof(Router.NotFound), (RenderFragment)(notFoundBuilder =>
        {
            // Wrapping the layout in CascadingAuthenticationState lets NotFoundLayout and its
            // children receive the authentication state as a cascading value, even though no route
            // matched.
            notFoundBuilder.OpenComponent<CascadingAuthenticationState>(10);
            notFoundBuilder.AddAttribute(11, nameof(CascadingAuthenticationState.ChildContent), (RenderFragment)(stateBuilder =>
            {
                stateBuilder.OpenComponent<LayoutView>(12);
                stateBuilder.AddComponentParameter(13, nameof(LayoutView.Layout), typeof(NotFoundLayout));
                stateBuilder.AddAttribute(14, nameof(LayoutView.ChildContent),
                    (RenderFragment)(layoutBuilder => layoutBuilder.AddMarkupContent(15, "<p>Sorry, there's nothing at this address.</p>")));
                stateBuilder.CloseComponent();
            }));
            notFoundBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
