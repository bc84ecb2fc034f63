/*
 * Carries one election's two ids, optional name and type, the election date, and the dates books
 * opened and closed.
 */
namespace SystemManagement.Application.Responses.StubsElections;

public class StubsElectionsResponse
{
    public int Id { get; set; }
    public int ElectionId { get; set; }
    public string? Name { get; set; }
    public string? Type { get; set; }
    public DateTime ElectionDate { get; set; }
    public int ExternalElectionId { get; set; }
    public DateTime BooksClosed { get; set; }
    public DateTime BooksOpened { get; set; }
}
