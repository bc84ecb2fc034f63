/*
 * Shows the internal account settings of a chosen system through the shared settings list page. It
 * supplies the page name used for the permission check and loads a system's settings with the
 * injected internal setting service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Client.Pages.InternalSettings
{
    /// <summary>
    /// A system's internal account settings, created and edited in AddEditInternalSettingDialog.
    /// </summary>
    [Authorize]
    [Route("/InternalSettings")]
    public partial class InternalSettings
    {
        [Inject] private IInternalSettingService SettingService { get; set; }

        protected override string PageName => "Internal System Settings";

        /// <summary>
        /// Passes the chosen system's id straight to the service and returns its result unchanged,
        /// so the base page reports any failure.
        /// </summary>
        protected override Task<IResult<List<GetInternalSettingsResponse>>> GetSettings(int systemId) => SettingService.GetBySystemId(systemId);
    }
}
