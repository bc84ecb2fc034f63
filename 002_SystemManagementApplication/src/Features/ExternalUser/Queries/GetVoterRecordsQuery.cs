/*
 * Holds voter record search fields: last name, optional date of birth, number, record type and
 * county. It has no behavior of its own.
 */
namespace SystemManagement.Application.Features.ExternalUser.Queries
{
    public class GetVoterRecordsQuery
    {
        public string LastName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string Number { get; set; }
        public string RecordType { get; set; }
        public string County { get; set; }
    }

}
