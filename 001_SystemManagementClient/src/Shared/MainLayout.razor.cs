/*
 * Blazor layout for signed-in users that shows the current user's first name and initial, opens
 * the logout dialog, moves to the password-change page and logs the user out after an idle period.
 * OnInitializedAsync registers the interceptor handler and passes a .NET reference to the script
 * function "timeOutCall", through which script can call TimerInterval to restart the countdown.
 * OnParametersSetAsync reads the logout-minutes setting and starts a one-shot timer whose Elapsed
 * handler reloads the app at the logout page. Dispose releases the handler, the timer and the
 * script reference.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using MudBlazor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using SystemManagement.Application.Responses.PagePermissions;
using SystemManagement.Client.Extensions;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using System.Timers;
using SystemManagement.ClientInfrastructure;

namespace SystemManagement.Client.Shared
{
    [Authorize]
    public partial class MainLayout : IDisposable
    {
        private bool _rightToLeft = false;

        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public IJSRuntime JSRuntime { get; set; }

        [Inject] public ISystemService SystemService { get; set; }

        [Inject] public ISettingService SettingService { get; set; }

        public GetPagePermissionsResponse PagePermissions { get; set; } = new GetPagePermissionsResponse();

        private string CurrentUserId { get; set; }
        private string ImageDataUrl { get; set; }
        private string FirstName { get; set; }
        private string SecondName { get; set; }
        private string Email { get; set; }
        private char FirstLetterOfName { get; set; }

        /// <summary>
        /// Timer length in milliseconds; stays 0 until the setting has loaded.
        /// </summary>
        int logoutInterval = 0;
        /// <summary>
        /// Null until SetupLogout first succeeds, then replaced on each later successful call.
        /// </summary>
        System.Timers.Timer timerObj;
        DotNetObjectReference<MainLayout> _timeOutCallReference;

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // The user's details load once, after the first render; later renders leave them as
            // they are.
            if (firstRender == true)
            {
                await LoadDataAsync();
                NavigationManager.EnableNavigationHistory();
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await SetupLogout();
        }

        public DateTime? ConvertDate(DateTime? date)
        {
            if (date == null)
            {
                return null;
            }
            else
            {
                // A value not marked as UTC is taken as local time; a null date passes through
                // as null.
                return ((DateTime)date).ToUniversalTime();
            }
        }

        private async Task LoadDataAsync()
        {
            var user = (await _stateProvider.GetAuthenticationStateAsync()).User;
            // With no user principal, the name fields stay unset.
            if (user == null) return;
            // The empty CurrentUserId check keeps a later call from reloading details that are
            // already set.
            if (user.Identity?.IsAuthenticated == true && string.IsNullOrEmpty(CurrentUserId))
            {
                CurrentUserId = user.GetUserId();
                FirstName = user.GetFirstName();
                // For an empty first name, FirstLetterOfName keeps the default char value.
                if (FirstName.Length > 0)
                {
                    FirstLetterOfName = FirstName[0];
                }
            }
        }

        private async Task SetupLogout()
        {
            // Pages whose address contains "login", "register" or "ResetPassword" (the signed-out
            // pages) get no idle logout.
            if (!NavigationManager.Uri.Contains("login") && !NavigationManager.Uri.Contains("register") && !NavigationManager.Uri.Contains("ResetPassword"))
            {
                // On a failed lookup or missing data nothing below runs, so any timer from an
                // earlier call keeps counting.
                var logoutMinutes = await SettingService.GetBySystemIdAndInternalName(1, "logout_minutes");
                if (logoutMinutes.Succeeded && logoutMinutes.Data != null)
                {
                    // The setting holds whole minutes, so "15" becomes 15 * 60 * 1000 = 900000 ms;
                    // int.Parse throws on text that is not a whole number.
                    logoutInterval = int.Parse(logoutMinutes.Data.Value) * 60 * 1000;
                    // This method runs each time parameters are set, so the old timer is disposed
                    // first to keep two countdowns from both firing.
                    timerObj?.Dispose();
                    // The countdown starts here, so a user who does nothing after this page
                    // opens is still logged out.
                    timerObj = new System.Timers.Timer(interval: logoutInterval);
                    timerObj.Elapsed += new ElapsedEventHandler(UpdateTimer);
                    // One-shot: the timer fires once per Start and does not repeat.
                    timerObj.AutoReset = false;
                    timerObj.Start();

                    Console.WriteLine($"logout timer set - {logoutInterval}");
                }
            }
        }

        [JSInvokable]
        /*methods that are called from JavaScript must have the [JSInvokable] attribute and must be public*/
        public void TimerInterval()
        {
            //reset timer
            if (timerObj != null)
            {
                // Stopping and then starting counts the full interval again from now, so each call
                // from script pushes the logout back.
                timerObj.Stop();
                timerObj.Start();
            }
        }
        private void UpdateTimer(Object source, ElapsedEventArgs e)
        {
            // Elapsed is raised off the render thread, so the navigation is passed back to the
            // component's dispatcher.
            InvokeAsync(async () =>
            {
                // Only "login" is checked here, unlike the three checks in SetupLogout.
                if (!NavigationManager.Uri.Contains("login"))
                {
                    // forceLoad true makes the browser fully reload the app at the logout address.
                    NavigationManager.NavigateTo("/admin/logout", true);
                }
            });
        }

        public void Logout()
        {
            // These parameter names must match the parameters of the Logout dialog component for
            // MudBlazor to bind them.
            var parameters = new DialogParameters();
            parameters.Add("ContentText", "Are you sure?");
            parameters.Add("ButtonText", "Logout");
            parameters.Add("Color", Color.Error);
            parameters.Add("CurrentUserId", CurrentUserId);

            var options = new DialogOptions()
            {
                CloseButton = true,
                MaxWidth = MaxWidth.Small,
                FullWidth = true
            };

            _dialogService.Show<Dialogs.Logout>("Logout", parameters, options);
        }

        private async Task RightToLeftToggle(bool value)
        {
            _rightToLeft = value;
            await Task.CompletedTask;
        }

        private MudTheme _currentTheme = Settings.ManagementTheme.DefaultTheme;

        protected override async Task OnInitializedAsync()
        {
            _currentTheme = Settings.ManagementTheme.DefaultTheme;
            _interceptor.RegisterEvent();

            // Dispose releases this reference, which the script holds so it can call
            // TimerInterval.
            _timeOutCallReference = DotNetObjectReference.Create(this);
            await JSRuntime.InvokeVoidAsync(
                "timeOutCall",
                _timeOutCallReference);
        }

        private async Task DarkMode()
        {
            _currentTheme = Settings.ManagementTheme.DefaultTheme;
        }

        /// <summary>
        /// Pairs with RegisterEvent in OnInitializedAsync so the interceptor handler, the logout timer
        /// and the script's reference do not outlive the layout.
        /// </summary>
        public void Dispose()
        {
            _interceptor.DisposeEvent();
            timerObj?.Dispose();
            _timeOutCallReference?.Dispose();
        }

        private async Task ChangePassword()
        {
            // The previous address is escaped so it fits in one route segment, e.g. "/users?id=5"
            // becomes "%2Fusers%3Fid%3D5".
            var previous = NavigationManager.GetPreviousPageUrl();
            NavigationManager.NavigateTo($"changepassword/{Uri.EscapeDataString(previous)}", false, false);
        }
    }
}
