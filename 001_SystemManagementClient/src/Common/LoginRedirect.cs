/*
 * Forces a full browser reload to the login page as soon as the component initializes.
 */
using Microsoft.AspNetCore.Components;

namespace SystemManagement.Client.Common;

public class LoginRedirect : ComponentBase
{
    [Inject]
    protected NavigationManager NavigationManager { get; set; } = null!;

    protected override void OnInitialized() => NavigationManager.NavigateTo("/login", true);
}
