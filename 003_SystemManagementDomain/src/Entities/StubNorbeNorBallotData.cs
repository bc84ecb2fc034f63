using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// Test ballot status of one registrant in one stub election.
/// </summary>
public class StubNorbeNorBallotData : BaseEntity
{
    public int StubNorbeNorBallotDataId { get; set; }
    public int FkStubNorbeNorBallotDataStubNorbeNorElectionId { get; set; }
    public int FkStubNorbeNorBallotDataRegistrantId { get; set; }
    /// <summary>
    /// An external ballot id; no entity here holds it.
    /// </summary>
    public int FkStubNorbeNorBallotDataBallotDataId { get; set; }
    public string BallotStatus { get; set; } = null!;
    public string BallotStatusReason { get; set; } = null!;

    public StubNorbeNorElection FkStubNorbeNorBallotDataStubNorbeNorElection { get; set; } = null!;
    public StubNorbeNorRegistrant FkStubNorbeNorBallotDataRegistrant { get; set; } = null!;
}
