/*
 * Generic asynchronous data access for entities: plain queries and Ardalis.Specification-filtered
 * queries, paging, adding and deleting.
 */
using Ardalis.Specification;
using SystemManagement.Domain.Interfaces;

namespace SystemManagement.Application.Interfaces
{
    public interface IRepositoryAsync<T> where T : class, IEntity
    {
        /// <summary>
        /// Exposes a composable query that callers can keep building before it runs.
        /// </summary>
        IQueryable<T> Entities { get; }
        Task<T> WithSpecAsync(Specification<T> spec, CancellationToken cancellationToken = default);
        Task<TOutput> WithSpecAsync<TOutput>(Specification<T> spec, CancellationToken cancellationToken = default);
        Task<List<T>> GetAllAsync();
        /// <summary>
        /// Returns the query a specification builds, left open for further composition.
        /// </summary>
        IQueryable<T> Specify(Specification<T> spec);
        Task<List<T>> GetPagedResponseAsync(int pageNumber, int pageSize);
        Task<List<T>> ListWithSpecAsync(Specification<T> spec, CancellationToken cancellationToken = default);
        Task<List<TOutput>> ListWithSpecAsync<TOutput>(Specification<T> spec, CancellationToken cancellationToken = default);
        Task<T> AddAsync(T entity);
        Task DeleteAsync(T entity);
    }
}
