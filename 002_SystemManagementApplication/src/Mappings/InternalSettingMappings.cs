/*
 * Maps an internal account system setting entity onto the response returned when internal settings
 * are read. It renames the key, the foreign keys and the flag fields, and builds a readable type
 * name from the related value type.
 */
using AutoMapper;
using SystemManagement.Application.Responses.InternalSettings;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class InternalSettingMappings : Profile
    {
        /// <summary>
        /// The map is declared in the constructor, so it applies once this profile is added to an
        /// AutoMapper configuration.
        /// </summary>
        public InternalSettingMappings()
        {
            // TypeName is the value type's external name followed by its internal name in
            // parentheses. For example, external "Text" and internal "string" give "Text
            // (string)". The other members are copied as they are, under their response names.
            CreateMap<InternalAccountSystemSetting, GetInternalSettingsResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.InternalAccountSystemSettingId))
                .ForMember(f => f.InternalName, o => o.MapFrom(f => f.InternalName))
                .ForMember(f => f.ExternalName, o => o.MapFrom(f => f.ExternalName))
                .ForMember(f => f.SystemId, o => o.MapFrom(f => f.FkInternalAccountSystemSettingSystemId))
                .ForMember(f => f.TypeId, o => o.MapFrom(f => f.FkInternalAccountSystemSettingSystemValueTypeId))
                .ForMember(f => f.TypeName, o => o.MapFrom(f => string.Format("{0} ({1})", f.FkInternalAccountSystemSettingSystemValueType.ExternalName, f.FkInternalAccountSystemSettingSystemValueType.InternalName)))
                .ForMember(f => f.IsEnabled, o => o.MapFrom(f => f.IsSettingEnabled))
                .ForMember(f => f.IsUserEditable, o => o.MapFrom(f => f.IsSettingUserEditable))
                .ForMember(f => f.TrackingId, o => o.MapFrom(f => f.TrackingId))
                .ForMember(f => f.ModifiedDate, o => o.MapFrom(f => f.ModifiedDate))
                ;
        }
    }
}
