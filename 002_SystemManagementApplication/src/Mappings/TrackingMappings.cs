/*
 * AutoMapper profile projecting SystemTracking entities into two response types, exposing the
 * tracking key as Id plus its internal and public account foreign keys.
 */
using AutoMapper;
using SystemManagement.Application.Responses.Tracking;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class TrackingMappings : Profile
    {
        public TrackingMappings()
        {
            CreateMap<SystemTracking, GetTrackingByInternalAccountIdResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemTrackingId))
                .ForMember(f => f.InternalAccountId, o => o.MapFrom(f => f.FkSystemTrackingInternalAccountId))
                .ForMember(f => f.PublicAccountId, o => o.MapFrom(f => f.FkSystemTrackingPublicAccountId));

            // Same three member rules as the map above, so a change to SystemTracking's key or
            // account columns must be made in both maps.
            CreateMap<SystemTracking, GetTrackingByExternalAccountIdResponse>()
                .ForMember(f => f.Id, o => o.MapFrom(f => f.SystemTrackingId))
                .ForMember(f => f.InternalAccountId, o => o.MapFrom(f => f.FkSystemTrackingInternalAccountId))
                .ForMember(f => f.PublicAccountId, o => o.MapFrom(f => f.FkSystemTrackingPublicAccountId));
        }
    }
}
