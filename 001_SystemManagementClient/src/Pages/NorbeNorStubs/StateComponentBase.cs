/*
 * Makes StateHasChanged public so outside code can trigger a rerender.
 */
using Microsoft.AspNetCore.Components;

namespace SystemManagement.Client.Pages.NorbeNorStubs;

public class StateComponentBase : ComponentBase
{
    public void StateHasChanged()
    {
        base.StateHasChanged();
    }
}
