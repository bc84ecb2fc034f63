/*
 * Flattens a StubNorbeNorBallotData record into StubsBallotDataResponse, copying its keys and
 * ballot status and pulling display values from the linked election and registrant.
 */
using AutoMapper;
using SystemManagement.Domain.Entities;
using SystemManagement.Application.Responses.StubsBallotData;

namespace SystemManagement.Application.Mappings;

public class StubsBallotDataMappings : Profile 
{
    public StubsBallotDataMappings()
    {
        // ElectionName, RegistrantLastFirstMiddle and RegistrantCounty are read through the
        // election and registrant navigation properties rather than from columns of the
        // ballot-data row, unlike the foreign key ids, which come straight from the row.
        CreateMap<StubNorbeNorBallotData, StubsBallotDataResponse>()
            .ForMember(f => f.Id, o => o.MapFrom(f => f.StubNorbeNorBallotDataId))
            .ForMember(f => f.ElectionId, o => o.MapFrom(f => f.FkStubNorbeNorBallotDataStubNorbeNorElectionId))
            .ForMember(f => f.RegistrantId, o => o.MapFrom(f => f.FkStubNorbeNorBallotDataRegistrantId))
            .ForMember(f => f.DataId, o => o.MapFrom(f => f.FkStubNorbeNorBallotDataBallotDataId))
            .ForMember(f => f.Status, o => o.MapFrom(f => f.BallotStatus))
            .ForMember(f => f.StatusReason, o => o.MapFrom(f => f.BallotStatusReason))
            .ForMember(f => f.ElectionName, o => o.MapFrom(f => f.FkStubNorbeNorBallotDataStubNorbeNorElection.ElectionName))
            .ForMember(f => f.RegistrantLastFirstMiddle, o => o.MapFrom(f => f.FkStubNorbeNorBallotDataRegistrant.LastFirstMiddle))
            .ForMember(f => f.RegistrantCounty, o => o.MapFrom(f => f.FkStubNorbeNorBallotDataRegistrant.County));
    }
}
