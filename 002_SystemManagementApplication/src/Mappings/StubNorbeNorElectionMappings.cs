/*
 * Defines how AutoMapper turns a StubNorbeNorElection entity into a StubsElectionsResponse, once
 * this profile is added to a mapper configuration.
 */
using AutoMapper;
using SystemManagement.Application.Responses.StubsElections;
using SystemManagement.Domain.Entities;
using System;

namespace SystemManagement.Application.Mappings
{
    public class StubNorbeNorElectionMappings : Profile
    {
        public StubNorbeNorElectionMappings()
        {
            // Id comes from the entity's own key and ElectionId from its foreign key, while Name
            // and Type come from ElectionName and ElectionType; the rest share names on both sides
            // and are copied as they are.
            CreateMap<StubNorbeNorElection, StubsElectionsResponse>()
                .ForMember(f => f.Id, o => { o.MapFrom(f => f.StubNorbeNorElectionId); })
                .ForMember(f => f.ElectionId, o => { o.MapFrom(f => f.FkStubNorbeNorElectionElectionId); })
                .ForMember(f => f.Name, o => { o.MapFrom(f => f.ElectionName); })
                .ForMember(f => f.Type, o => { o.MapFrom(f => f.ElectionType); })
                .ForMember(f => f.ElectionDate, o => { o.MapFrom(f => f.ElectionDate); })
                .ForMember(f => f.ExternalElectionId, o => { o.MapFrom(f => f.ExternalElectionId); })
                .ForMember(f => f.BooksClosed, o => { o.MapFrom(f => f.BooksClosed); })
                .ForMember(f => f.BooksOpened, o => { o.MapFrom(f => f.BooksOpened); });
        }
    }
}
