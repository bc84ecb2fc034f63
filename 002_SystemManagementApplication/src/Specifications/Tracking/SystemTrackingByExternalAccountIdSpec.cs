/*
 * Selects tracking records whose public account foreign key equals the given external account id,
 * without loading related data.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Entities;

namespace SystemManagement.Application.Specifications.Tracking;

public class SystemTrackingByExternalAccountIdSpec : Specification<SystemTracking>
{
    public SystemTrackingByExternalAccountIdSpec(int externalAccountId)
    {
        Query.Where(f => f.FkSystemTrackingPublicAccountId == externalAccountId);
    }
}
