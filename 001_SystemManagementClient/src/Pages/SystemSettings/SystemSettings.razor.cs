/*
 * Shows a chosen system's own settings through the shared settings list page, loading them with
 * the injected setting service; permissions are looked up under the page name given here.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SystemManagement.Application.Responses.SystemSetting;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Client.Pages.SystemSettings
{
    /// <summary>
    /// A system's settings, created and edited in AddEditSettingDialog.
    /// </summary>
    [Authorize]
    [Route("/SystemSettings")]
    public partial class SystemSettings
    {
        [Inject] private ISettingService SettingService { get; set; }

        protected override string PageName => "Internal System Settings";

        /// <summary>
        /// Returns the service's result unchanged for the base page to handle.
        /// </summary>
        protected override Task<IResult<List<SystemSettingItem>>> GetSettings(int systemId) => SettingService.GetBySystemId(systemId);
    }
}
