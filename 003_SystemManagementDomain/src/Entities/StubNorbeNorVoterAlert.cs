/*
 * An alert's trigger and unique identifier, tied to a StubNorbeNorRegistrant and to a county
 * organisation through both foreign key ids and navigations.
 */
using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// Test voter alert for a registrant in a county.
/// </summary>
public class StubNorbeNorVoterAlert : BaseEntity
{
    public int StubNorbeNorVoterAlertId { get; set; }
    public int FkStubNorbeNorRegistrantRegistrantId { get; set; }
    public int FkAccountOrgCountyId { get; set; }
    public string AlertTrigger { get; set; } = null!;
    public string UniqueIdentifier { get; set; } = null!;

    public StubNorbeNorRegistrant FkStubNorbeNorRegistrantRegistrant { get; set; } = null!;
    public AccountOrg FkAccountOrgCounty { get; set; } = null!;
}
