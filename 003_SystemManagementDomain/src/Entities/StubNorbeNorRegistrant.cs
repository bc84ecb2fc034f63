using SystemManagement.Domain.Common;

namespace SystemManagement.Domain.Entities;

/// <summary>
/// Test voter registrant.
/// </summary>
public class StubNorbeNorRegistrant : BaseEntity
{
    public int StubNorbeNorRegistrantId { get; set; }
    /// <summary>
    /// The registrant number.
    /// </summary>
    public int FkStubNorbeNorBallotDataRegistrantId { get; set; }
    public string? FirstName { get; set; }
    public string? MiddleName { get; set; }
    public string? LastName { get; set; }
    public string? County { get; set; }
    public string? AddressLine1 { get; set; }
    public string? AddressLine2 { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? ZipCode { get; set; }
    public DateTime? DateOfBirth { get; set; }

    public string LastFirstMiddle => CalculateLastFirstMiddle(FirstName, MiddleName, LastName);

    /// <summary>
    /// "Last, First Middle", leaving out empty parts: ("Ann", null, "Lee") gives "Lee, Ann";
    /// all empty gives "".
    /// </summary>
    public static string CalculateLastFirstMiddle(string? first, string? middle, string? last)
    {
        string firstMiddle = string.Join(" ", new[] { first, middle }.Where(s => !string.IsNullOrWhiteSpace(s)));
        if (string.IsNullOrWhiteSpace(last))
        {
            return firstMiddle;
        }

        return firstMiddle.Length == 0 ? last : $"{last}, {firstMiddle}";
    }
}
