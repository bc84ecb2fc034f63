/*
 * AutoMapper profile turning SystemValue entities into GetSystemValuesByCategoryIdResponse
 * objects, renaming SystemValueId to Id and copying names, typed values and the enabled flag.
 */
using AutoMapper;
using SystemManagement.Application.Responses.SystemValues;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class SystemValueMappings : Profile
    {
        public SystemValueMappings()
        {
            // Only Id needs this explicit rule; the other members have matching source names,
            // which AutoMapper's naming convention would pair anyway.
            CreateMap<SystemValue, GetSystemValuesByCategoryIdResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemValueId))
                .ForMember(f => f.InternalName, o => o.MapFrom(f => f.InternalName))
                .ForMember(f => f.ExternalName, o => o.MapFrom(f => f.ExternalName))
                .ForMember(f => f.IntValue, o => o.MapFrom(f => f.IntValue))
                .ForMember(f => f.VarcharValue, o => o.MapFrom(f => f.VarcharValue))
                .ForMember(f => f.BitValue, o => o.MapFrom(f => f.BitValue))
                .ForMember(f => f.IsValueEnabled, o => o.MapFrom(f => f.IsValueEnabled));
        }
    }
}
