/*
 * Makes sure a SystemTracking row exists for an internal or a public account. Each overload looks
 * up the row by the account's id. If none is found, it adds a row linked to that account and
 * commits straight away. An existing row is left unchanged and nothing is committed.
 */
using Ardalis.Specification;
using SystemManagement.Application.Specifications.Tracking;
using SystemManagement.Domain.Entities;
using SystemManagement.Infrastructure.Repositories;

namespace SystemManagement.Application.Utilities
{
    public class SystemTrackingHelper
    {
        private readonly IUnitOfWork _unitOfWork;

        public SystemTrackingHelper(IUnitOfWork unitOfWork)
        {
            _unitOfWork = unitOfWork;
        }

        public async Task SetTrackingId(InternalAccount user, CancellationToken cancellationToken)
        {
            SystemTracking systemTracking = await _unitOfWork.Repository<SystemTracking>().WithSpecAsync(new SystemTrackingByInternalAccountIdSpec(user.InternalAccountId));
            if (systemTracking == null)
            {
                systemTracking = new SystemTracking
                {
                    FkSystemTrackingInternalAccountId = user.InternalAccountId
                };
                // Committing here means the new row is saved before the method returns, without
                // the caller committing.
                await _unitOfWork.Repository<SystemTracking>().AddAsync(systemTracking);
                await _unitOfWork.Commit(cancellationToken);
            }
        }

        public async Task SetTrackingId(PublicAccount user, CancellationToken cancellationToken)
        {

            // Works like the internal overload, but matches and links the row through the public
            // account id and the external-account specification.
            SystemTracking systemTracking = await _unitOfWork.Repository<SystemTracking>().WithSpecAsync(new SystemTrackingByExternalAccountIdSpec(user.PublicAccountId));
            if (systemTracking == null)
            {
                systemTracking = new SystemTracking
                {
                    FkSystemTrackingPublicAccountId = user.PublicAccountId
                };
                await _unitOfWork.Repository<SystemTracking>().AddAsync(systemTracking);
                await _unitOfWork.Commit(cancellationToken);
            }
        }
    }
}
