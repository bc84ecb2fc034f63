/*
 * Defines an AutoMapper profile that turns a PublicAccountSystemSetting entity into a
 * GetExternalSettingsResponse, renaming key and flag properties and building a readable type
 * label.
 */
using AutoMapper;
using SystemManagement.Application.Responses.ExternalSettings;
using SystemManagement.Domain.Entities;
using SystemManagement.Shared;

namespace SystemManagement.Application.Mappings
{
    public class ExternalSettingMappings : Profile
    {
        public ExternalSettingMappings()
        {
            // Each destination member is mapped explicitly, so renamed source properties are
            // connected here, such as PublicAccountSystemSettingId to Id and IsSettingEnabled to
            // IsEnabled.
            CreateMap<PublicAccountSystemSetting, GetExternalSettingsResponse>()
                .ForMember(f => f.Id, opt => opt.MapFrom(f => f.PublicAccountSystemSettingId))
                .ForMember(f => f.InternalName, opt => opt.MapFrom(f => f.InternalName))
                .ForMember(f => f.ExternalName, opt => opt.MapFrom(f => f.ExternalName))
                .ForMember(f => f.SystemId, opt => opt.MapFrom(f => f.FkPublicAccountSystemSettingSystemId))
                .ForMember(f => f.TypeId, opt => opt.MapFrom(f => f.FkPublicAccountSystemSettingSystemValueTypeId))
                .ForMember(f => f.TypeName, opt => opt.MapFrom(f => string.Format("{0} ({1})", f.FkPublicAccountSystemSettingSystemValueType.ExternalName, f.FkPublicAccountSystemSettingSystemValueType.InternalName)))
                .ForMember(f => f.IsEnabled, opt => opt.MapFrom(f => f.IsSettingEnabled))
                .ForMember(f => f.IsUserEditable, opt => opt.MapFrom(f => f.IsSettingUserEditable))
                .ForMember(f => f.TrackingId, opt => opt.MapFrom(f => f.TrackingId))
                .ForMember(f => f.ModifiedDate, opt => opt.MapFrom(f => f.ModifiedDate));
        }
    }
}
