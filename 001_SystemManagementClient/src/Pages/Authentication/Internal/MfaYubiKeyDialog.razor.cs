/*
 * Dialog code-behind for the YubiKey step, which internal Login opens for any MFA type other than
 * the two authenticators. Login reads the token string from its result when it closes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using SystemManagement.Application.Requests.Identity;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Authorization;

namespace SystemManagement.Client.Pages.Authentication.Internal;
public partial class MfaYubiKeyDialog
{
    [Inject] protected ISnackbar? Toast { get; set; }
    [Inject] private IInternalAccountService? _InternalAccountService { get; set; }
    /// <summary>
    /// Filled only when an ancestor cascades a value named "UserId".
    /// </summary>
    [CascadingParameter(Name = "UserId")] public string UserId { get; set; }
    public YubiKeyMfaRequest Request { get; set; } = new();
    

    public async Task SubmitAsync()
    {

    }
}
