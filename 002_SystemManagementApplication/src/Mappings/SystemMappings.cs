/*
 * Maps each System entity to a GetAllSystemsResponse that holds its id and internal name.
 */
using AutoMapper;
using SystemManagement.Application.Responses.System;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class SystemMappings : Profile
    {
        public SystemMappings()
        {
            // The entity is named as Domain.Entities.System because plain System would resolve to
            // the .NET System namespace.
            CreateMap<Domain.Entities.System, GetAllSystemsResponse>()
                .ForMember(f => f.Id, o => { o.MapFrom(f => f.SystemId); })
                .ForMember(f => f.Name, o => { o.MapFrom(f => f.InternalName); });
        }
    }
}
