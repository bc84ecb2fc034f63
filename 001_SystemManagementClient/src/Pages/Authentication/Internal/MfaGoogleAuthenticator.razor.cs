/*
 * Dialog code-behind for the Google Authenticator step, which internal Login opens when the MFA
 * type is GoogleAuthenticator. Login expects it to close with the token string as its result data,
 * and treats a cancel as a silent stop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using SystemManagement.Application.Requests.Identity;
using SystemManagement.Client.Extensions;
using SystemManagement.ClientInfrastructure.Authentication;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Authorization;

namespace SystemManagement.Client.Pages.Authentication.Internal;
public partial class MfaGoogleAuthenticator
{
    [Inject] private ISnackbar? Toast { get; set; }
    /// <summary>
    /// Set from a cascading value named "UserId", not from the DialogParameters that Login passes.
    /// </summary>
    [CascadingParameter(Name = "UserId")] public string UserId { get; set; }
    [Inject] private IInternalAccountService? _InternalAccountService { get; set; }
    private GoogleMfaRequest Request { get; set; } = new();

    public async Task SubmitAsync()
    {

    }
}
