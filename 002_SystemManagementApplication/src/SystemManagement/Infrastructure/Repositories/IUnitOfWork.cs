/*
 * Provides a repository for any BaseEntity type, together with Commit, Rollback and Dispose
 * operations on one shared object.
 */
using SystemManagement.Application.Interfaces;
using SystemManagement.Domain.Common;

namespace SystemManagement.Infrastructure.Repositories
{
    public interface IUnitOfWork
    {
        Task<int> Commit(CancellationToken cancellationToken);
        void Dispose();
        IRepositoryAsync<TEntity> Repository<TEntity>() where TEntity : BaseEntity;

        Task Rollback();
    }
}
