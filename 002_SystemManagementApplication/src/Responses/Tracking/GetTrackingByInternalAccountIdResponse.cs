/*
 * Links a tracking record id to an optional internal and an optional public account id.
 */
namespace SystemManagement.Application.Responses.Tracking
{
    public class GetTrackingByInternalAccountIdResponse
    {
        public int Id { get; set; }

        public int? InternalAccountId { get; set; }

        public int? PublicAccountId { get; set; }
    }
}
