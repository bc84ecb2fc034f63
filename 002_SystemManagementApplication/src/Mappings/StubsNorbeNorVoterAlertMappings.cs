/*
 * Defines how AutoMapper turns a StubNorbeNorVoterAlert entity into a StubsVoterAlertResponse,
 * copying its key and foreign-key ids and flattening two related entities into plain strings.
 */
using AutoMapper;
using SystemManagement.Application.Responses.StubsVoterAlerts;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class StubsNorbeNorVoterAlertMappings : Profile
    {
        public StubsNorbeNorVoterAlertMappings()
        {
            // RegistrantLastFirstMiddle and CountyExternalName are read through navigation
            // properties, so they carry data only if the related registrant and county were loaded
            // with the alert; AutoMapper's MapFrom gives null rather than throwing when a
            // navigation is null.
            CreateMap<StubNorbeNorVoterAlert, StubsVoterAlertResponse>()
                .ForMember(f => f.Id, o => { o.MapFrom(f => f.StubNorbeNorVoterAlertId); })
                .ForMember(f => f.RegistrantId, o => { o.MapFrom(f => f.FkStubNorbeNorRegistrantRegistrantId); })
                .ForMember(f => f.CountyId, o => { o.MapFrom(f => f.FkAccountOrgCountyId); })
                .ForMember(f => f.AlertTrigger, o => { o.MapFrom(f => f.AlertTrigger); })
                .ForMember(f => f.UniqueIdentifier, o => { o.MapFrom(f => f.UniqueIdentifier); })
                .ForMember(f => f.RegistrantLastFirstMiddle, o => { o.MapFrom(f => f.FkStubNorbeNorRegistrantRegistrant.LastFirstMiddle); })
                .ForMember(f => f.CountyExternalName, o => { o.MapFrom(f => f.FkAccountOrgCounty.ExternalName); });
        }
    }
}
