/*
 * Narrows a public account's setting records to the one whose own setting id equals the given id.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUserSettings
{
    public class ExternalUserSettingByIdSpec : Specification<SystemPublicAccountSetting>
    {
        public ExternalUserSettingByIdSpec(int id)
        {
            Query.Where(f => f.SystemPublicAccountSettingId == id);
        }
    }
}
