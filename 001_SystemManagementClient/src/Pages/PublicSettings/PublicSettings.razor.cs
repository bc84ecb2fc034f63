/*
 * Shows the public account settings of a chosen system through the shared settings list page. It
 * supplies the page name used for the permission check and loads a system's settings with the
 * injected external setting service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using SystemManagement.Shared.Wrapper;

namespace SystemManagement.Client.Pages.PublicSettings
{
    /// <summary>
    /// A system's public account settings, created and edited in AddEditPublicSettingDialog.
    /// </summary>
    [Authorize]
    [Route("/PublicSettings")]
    public partial class PublicSettings
    {
        [Inject] private IExternalSettingService SettingService { get; set; }

        protected override string PageName => "Public System Settings";

        /// <summary>
        /// Passes the chosen system's id straight to the service and returns its result unchanged,
        /// so the base page reports any failure.
        /// </summary>
        protected override Task<IResult<List<GetExternalSettingsResponse>>> GetSettings(int systemId) => SettingService.GetBySystemId(systemId);
    }
}
