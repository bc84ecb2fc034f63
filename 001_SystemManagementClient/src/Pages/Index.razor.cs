/*
 * Renders the signed-in home page: a home icon beside an inline "Home" heading, then a centered
 * grid holding one empty item. The markup is built by hand in BuildRenderTree, and the injected
 * services are set before rendering.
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

[Route("/")]
[Route("/home")]
[Authorize]
public class Index : ComponentBase
{
    #region Services

    /// <summary>
    /// The container fills each Inject property before the first render; default! only silences
    /// nullability warnings.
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

    /// <summary>
    /// Sequence numbers are fixed constants that rise through the source; Blazor's diffing matches
    /// frames by them, so they must stay unique and never be computed at runtime.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudIcon>(0);
        builder.AddAttribute(1, "Style", "height:.75em");
        builder.AddAttribute(2, "Icon", Icons.Material.Filled.Home);
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n");

        builder.OpenComponent<MudText>(4);
        // Inline display keeps the heading on the icon's line.
        builder.AddAttribute(5, "Style", "display:inline");
        builder.AddAttribute(6, "Typo", Typo.h5);
        builder.AddAttribute(7, "GutterBottom", true);
        // Sequence 9 lives inside the child fragment's own builder.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(9, " Home")));
        builder.CloseComponent();
        builder.AddMarkupContent(10, "\r\n");

        builder.OpenComponent<MudGrid>(11);
        builder.AddAttribute(12, "Justify", Justify.Center);
        builder.AddAttribute(13, "Spacing", 2);
        builder.AddAttribute(14, "ChildContent", (RenderFragment)(grid =>
        {
            // This MudItem gets no parameters or content, so it renders an empty cell.
            grid.OpenComponent<MudItem>(15);
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
