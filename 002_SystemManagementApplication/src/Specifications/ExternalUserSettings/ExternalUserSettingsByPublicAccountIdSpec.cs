/*
 * Narrows system public account settings to those owned by one public account, matched through the
 * public account foreign key.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUserSettings
{
    public class ExternalUserSettingsByPublicAccountIdSpec : Specification<SystemPublicAccountSetting>
    {
        public ExternalUserSettingsByPublicAccountIdSpec(int id)
        {
            Query.Where(f => f.FkSystemPublicAccountSettingPublicAccountId == id);
        }
    }
}
