/*
 * Dialog code-behind for the Microsoft Authenticator step of internal sign-in. Login opens it for
 * that MFA type and reads a token string from its result when it closes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using SystemManagement.Application.Requests.Identity;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Authorization;

namespace SystemManagement.Client.Pages.Authentication.Internal;
public partial class MfaMicrosoftAuthenticator
{
    [Inject] protected ISnackbar? Toast { get; set; }
    /// <summary>
    /// Filled only when an ancestor cascades a value named "UserId".
    /// </summary>
    [CascadingParameter(Name = "UserId")] public string UserId { get; set; }
    [Inject] private IInternalAccountService? _InternalAccountService { get; set; }
    public MicrosoftMfaRequest Request { get; set; } = new();

    public async Task SubmitAsync()
    {

    }
}
