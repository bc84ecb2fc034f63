/*
 * Maps a StubNorbeNorRegistrant entity onto a StubsRegistrantResponse, member by member, within an
 * AutoMapper profile whose constructor sets up the map when the profile is added to a
 * configuration.
 */
using AutoMapper;
using SystemManagement.Application.Responses.StubsRegistrants;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Mappings
{
    public class StubsRegistrantsMappings : Profile
    {
        public StubsRegistrantsMappings()
        {
            CreateMap<StubNorbeNorRegistrant, StubsRegistrantResponse>()
                .ForMember(f => f.Id, o =>
                {
                    // Id takes the registrant row's own key, while RegistrantId below takes the
                    // foreign key to ballot data, so the two ids are different values.
                    o.MapFrom(f => f.StubNorbeNorRegistrantId);
                })
                .ForMember(f => f.RegistrantId, o =>
                {
                    o.MapFrom(f => f.FkStubNorbeNorBallotDataRegistrantId);
                })
                .ForMember(f => f.FirstName, o =>
                {
                    // The name, county, address and birth-date members have the same names on both
                    // sides, so these MapFrom calls copy the values unchanged; AutoMapper's name
                    // matching would fill them the same way if they were left out.
                    o.MapFrom(f => f.FirstName);
                })
                .ForMember(f => f.MiddleName, o =>
                {
                    o.MapFrom(f => f.MiddleName);
                })
                .ForMember(f => f.LastName, o =>
                {
                    o.MapFrom(f => f.LastName);
                })

                .ForMember(f => f.County, o =>
                {
                    o.MapFrom(f => f.County);
                })
                .ForMember(f => f.AddressLine1, o =>
                {
                    o.MapFrom(f => f.AddressLine1);
                })
                .ForMember(f => f.AddressLine2, o =>
                {
                    o.MapFrom(f => f.AddressLine2);
                })

                .ForMember(f => f.City, o =>
                {
                    o.MapFrom(f => f.City);
                })
                .ForMember(f => f.State, o =>
                {
                    o.MapFrom(f => f.State);
                })
                .ForMember(f => f.ZipCode, o =>
                {
                    o.MapFrom(f => f.ZipCode);
                })

                .ForMember(f => f.DateOfBirth, o =>
                {
                    o.MapFrom(f => f.DateOfBirth);
                });
        }
    }
}
