using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using MudBlazor;

namespace SystemManagement.Client.Components;

[Authorize]
public partial class Wtf
{
}
