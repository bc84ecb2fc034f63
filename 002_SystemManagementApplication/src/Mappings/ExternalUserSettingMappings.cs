/*
 * Defines how a stored public-account setting row is turned into the external user setting
 * response, renaming its key columns and adding the linked setting's names.
 */
using AutoMapper;
using SystemManagement.Application.Responses.ExternalUserSettings;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings;

public class ExternalUserSettingMappings : Profile
{
    public ExternalUserSettingMappings()
    {
        // Value fields keep their names, while the ids come from the entity's key and foreign-key
        // columns. The two name fields read through the linked setting object, so they are only
        // filled when that related entity is loaded on the source.
        CreateMap<SystemPublicAccountSetting, GetExternalUserSettingResponse>()
                .ForMember(f => f.Id, f => f.MapFrom(g => g.SystemPublicAccountSettingId))
                .ForMember(f => f.ExternalSettingId, f => f.MapFrom(g => g.FkSystemPublicAccountSettingPublicAccountSystemSettingId))
                 .ForMember(f => f.ExternalSettingInternalName, f => f.MapFrom(g => g.FkSystemPublicAccountSettingPublicAccountSystemSetting.InternalName))
                .ForMember(f => f.ExternalSettingExternalName, f => f.MapFrom(g => g.FkSystemPublicAccountSettingPublicAccountSystemSetting.ExternalName))
                .ForMember(f => f.PublicAccountId, f => f.MapFrom(g => g.FkSystemPublicAccountSettingPublicAccountId))
                .ForMember(f => f.IntValue, f => f.MapFrom(g => g.IntValue))
                .ForMember(f => f.VarcharValue, f => f.MapFrom(g => g.VarcharValue))
                .ForMember(f => f.BitValue, f => f.MapFrom(g => g.BitValue));

    }
}
