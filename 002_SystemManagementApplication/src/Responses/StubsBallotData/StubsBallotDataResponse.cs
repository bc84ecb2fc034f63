/*
 * Carries one ballot data record: election, registrant and data ids, status and reason text, and
 * the election name, county and last-first-middle name for display.
 */
namespace SystemManagement.Application.Responses.StubsBallotData;

public class StubsBallotDataResponse
{
    public int Id { get; set; }
    public int ElectionId { get; set; }
    public int RegistrantId { get; set; }
    public int DataId { get; set; }
    public string Status { get; set; }
    public string StatusReason { get; set; }
    public string ElectionName { get; set; }
    public string RegistrantCounty { get; set; }
    public string RegistrantLastFirstMiddle { get; set; }
}
