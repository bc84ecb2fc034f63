using System;
using System.Collections.Generic;
using static SystemManagement.Application.Configurations.SettingPermissions;

namespace SystemManagement.Application.Configurations
{
    /// <summary>
    /// Bound from configuration. Each entry ties a permission id to a system, a location and a
    /// type.
    /// </summary>
    public class SettingPermissions
    {
        public List<SettingValues> Settings { get; set; } = new List<SettingValues>();

        public class SettingValues
        {
            /// <summary>
            /// NotSet is the first member, so it is the default for an entry that gives no value. NA
            /// is the name the permission check uses for it.
            /// </summary>
            public enum EnumLocation
            {
                NotSet, Public, Internal, Settings, AgencyManageWebsite, NA = NotSet
            }

            public enum EnumType
            {
                NotSet, View, Manage, NA = NotSet
            }

            public EnumLocation Location { get; set; }
            public EnumType Type { get; set; }
            public int SystemId { get; set; }
            public int PermissionId { get; set; }
        }
    }
    
}
