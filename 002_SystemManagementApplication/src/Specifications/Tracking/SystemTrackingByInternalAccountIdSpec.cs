/*
 * Selects tracking records whose internal account foreign key equals the given internal account
 * id, without loading the account itself.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.Tracking
{
    public class SystemTrackingByInternalAccountIdSpec : Specification<SystemTracking>
    {
        public SystemTrackingByInternalAccountIdSpec(int internalAccountId)
        {
            Query.Where(f => f.FkSystemTrackingInternalAccountId == internalAccountId);
        }
    }
}
