using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// Test election.
/// </summary>
public class StubNorbeNorElection : BaseEntity
{
    public int StubNorbeNorElectionId { get; set; }
    /// <summary>
    /// An external election id; no entity here holds it.
    /// </summary>
    public int FkStubNorbeNorElectionElectionId { get; set; }
    public string ElectionName { get; set; } = null!;
    public string ElectionType { get; set; } = null!;
    public DateTime ElectionDate { get; set; }
    public int ExternalElectionId { get; set; }
    public DateTime BooksClosed { get; set; }
    public DateTime BooksOpened { get; set; }
}
