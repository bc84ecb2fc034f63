/*
 * Signs the current user out as soon as the page initializes. It deletes the stored auth token,
 * refresh token and user image URL from browser local storage, tells the auth state provider the
 * user is logged out, and then forces a full reload of the admin login page. The heading rendered
 * below is only visible for the moment before that navigation happens.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using MudBlazor;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Constants;
using SystemManagement.ClientInfrastructure.Interceptors;
using System.Net.Http;

namespace SystemManagement.Client.Pages.Authentication.Internal
{
    [Authorize]
    [Route("/admin/logout")]
    public class Logout: ComponentBase
    {
        [Inject] IHttpInterceptorManager _interceptor { get; set; }
        [Inject] private AuthStateProvider _stateProvider { get; set; }
        [Inject] private IJSRuntime _jsRuntime { get; set; }
        [Inject] private ILocalStorageService _localStorage { get; set; }
        [Inject] private HttpClient _httpClient { get; set; }
        [Inject] private IDialogService _dialogService { get; set; }
        [Inject] private ISnackbar _snackBar { get; set; }
        [Inject] private IAuthorizationService _authorizationService { get; set; }
        [Inject] private NavigationManager _navigationManager { get; set; }
        protected override async Task OnInitializedAsync()
        {
            // The three storage entries are cleared first, so the stored tokens are already gone
            // by the time the provider is told the user is logged out.
            await _localStorage.RemoveItemAsync(StorageConstants.Tokens.AuthToken);
            await _localStorage.RemoveItemAsync(StorageConstants.Tokens.RefreshToken);
            await _localStorage.RemoveItemAsync(StorageConstants.Tokens.UserImageURL);
            _stateProvider.MarkUserAsLoggedOut();
            Console.WriteLine("Logged out...redirecting");
            // Passing true as forceLoad makes the browser load the login page fresh instead of
            // routing inside the app, which discards in-memory client state.
            _navigationManager.NavigateTo("/admin/login", true);
            this.StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Logout</h3>");
        }
    }
}
