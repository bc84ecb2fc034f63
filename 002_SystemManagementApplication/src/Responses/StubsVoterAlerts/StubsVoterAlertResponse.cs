/*
 * Carries one voter alert: registrant and county ids, trigger and unique identifier text, and
 * display names for the registrant and county.
 */
namespace SystemManagement.Application.Responses.StubsVoterAlerts;

public class StubsVoterAlertResponse
{
    public int Id { get; set; }
    public int RegistrantId { get; set; }
    public int CountyId { get; set; }
    public string AlertTrigger { get; set; }
    public string UniqueIdentifier { get; set; }
    public string RegistrantLastFirstMiddle { get; set; }
    public string CountyExternalName { get; set; }
}
