/*
 * Narrows account setting records by their public account system setting foreign key and, in the
 * same query, requires their text value to contain val.
 */
using System;
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.ExternalUserSettings
{
    public class ExternalUserSettingsByPublicAccountSystemSettingIdSpec : Specification<SystemPublicAccountSetting>
    {
        public ExternalUserSettingsByPublicAccountSystemSettingIdSpec(int id, string val = "")
        {
            Query.Where(f => f.FkSystemPublicAccountSettingPublicAccountSystemSettingId == id && f.VarcharValue.Contains(val));
        }
    }
}
