/*
 * An AutoMapper profile that turns SystemValueType entities into GetValueTypeResponse, renaming
 * the id and composing a display label.
 */
using AutoMapper;
using SystemManagement.Application.Responses.ValueTypes;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class ValueTypeMappings : Profile
    {
        public ValueTypeMappings()
        {
            // Id takes SystemValueTypeId. DisplayName joins both names: ExternalName "Speed" with
            // InternalName "spd" gives "Speed (spd)".
            CreateMap<SystemValueType, GetValueTypeResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemValueTypeId))
                .ForMember(f => f.InternalName, o => o.MapFrom(f => f.InternalName))
                .ForMember(f => f.ExternalName, o => o.MapFrom(f => f.ExternalName))
                .ForMember(f => f.DisplayName, o => o.MapFrom(f => $"{f.ExternalName} ({f.InternalName})"));
        }
    }
}
