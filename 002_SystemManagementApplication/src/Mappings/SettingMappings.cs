/*
 * Defines how a SystemSetting entity becomes the GetSettingsResponse returned to callers, as a
 * single one-way map.
 */
using AutoMapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Responses.SystemSetting;

namespace SystemManagement.Application.Mappings;

public class SettingMappings : Profile 
{
    public SettingMappings()
    {
        // Only Id, SystemId and IsEnabled take values from differently named source members; the
        // other members share their source's name and are listed explicitly anyway.
        CreateMap<SystemSetting, GetSettingsResponse>()
            .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemSettingId))
            .ForMember(f => f.InternalName, o => o.MapFrom(f => f.InternalName))
            .ForMember(f => f.ExternalName, o => o.MapFrom(f => f.ExternalName))
            .ForMember(f => f.SystemId, o => o.MapFrom(f => f.FkSystemSettingSystemId))
            .ForMember(f => f.IntValue, o => o.MapFrom(f => f.IntValue))
            .ForMember(f => f.VarcharValue, o => o.MapFrom(f => f.VarcharValue))
            .ForMember(f => f.BitValue, o => o.MapFrom(f => f.BitValue))
            .ForMember(f => f.IsEnabled, o => o.MapFrom(f => f.IsSettingEnabled));
    }
}
