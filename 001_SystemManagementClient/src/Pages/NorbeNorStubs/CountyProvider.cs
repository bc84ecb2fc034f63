using SystemManagement.Application.Responses.Organization;
using SystemManagement.ClientInfrastructure.Services.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SystemManagement.Client.Pages.NorbeNorStubs
{
    // This is a helper class that will be used to populate counties.

    public class CountyProvider
    {
        private StateComponentBase _host { get; set; }
        private IOrganizationService _organizationService { get; set; }
        public CountyProvider(StateComponentBase host, IOrganizationService organizationService)
        {
            _host = host;
            _organizationService = organizationService;

            Counties = new List<GetAllOrganizationsResponse>();
        }

        public List<GetAllOrganizationsResponse> Counties { get; set; }
        public int SelectedCountyId { get; set; }

        // this is required because we are not going to refesh the database after every save, only at login
        // so if the user adds a couty we need to refresh the list whenever this object exists on a page that requires counties
        // this will ensure all data entry pages get the new county.   For the time being, organizations do not change much

        public async Task LoadCounties()
        {
            // The list is fetched only when empty. A failed fetch keeps it empty, so the next call
            // tries again.
            if (Counties == null || Counties.Count == 0)
            {
                var orgs = await _organizationService.GetAllCountyOrgs();
                if (orgs != null && orgs.Succeeded)
                    Counties = orgs.Data;
            }
        }

        public async Task SetSelectedOrganizationId(string county)
        {
            await LoadCounties();

            // Reset first, so a previous selection never survives a lookup that finds nothing.
            SelectedCountyId = 0;
            if (Counties != null && Counties.Count > 0)
            {
                // Matching is exact on ExternalName, including case. Null is matched only by an
                // entry whose ExternalName is also null.
                var selectedRegistrantOrg = Counties
                    .Where(x => x.ExternalName == county)
                    .FirstOrDefault()?.Id;

                if (selectedRegistrantOrg != null)
                    SelectedCountyId = (int)selectedRegistrantOrg;
            }

            // Falls back to a direct lookup by name when the county is not in the cached list.
            if (SelectedCountyId == 0)
            {
                // the remote county database may not have been updated
                var orgResult = await _organizationService.GetByExternalName(county ?? "");
                if (orgResult != null && orgResult.Succeeded)
                    SelectedCountyId = orgResult.Data.Id;
            }

            // if there are invalid counties, set this to the first county
            if (SelectedCountyId == 0 && Counties.Count > 0)
                SelectedCountyId = Counties[0].Id;

            // The host is re-rendered because this is called from outside the component's own
            // event handlers.
            _host.StateHasChanged();
        }

        public async Task<string> GetSelectedCountyExternalName()
        {
            await LoadCounties();
            var county = Counties.FirstOrDefault(c => c.Id == SelectedCountyId);
            if (county != null)
                return county.ExternalName;

            // Returned when the selected id is 0 or is not in the list.
            return "N/A";
        }
    }
}
