/*
 * Repository<TEntity> builds a RepositoryAsync the first time an entity type asks for one and
 * returns that same instance afterwards. Commit writes every tracked change in one
 * SaveChangesAsync.
 */
using AutoMapper;
using SystemManagement.Application.Interfaces;
using SystemManagement.Domain.Common;
using SystemManagement.Infrastructure.Contexts;

namespace SystemManagement.Infrastructure.Repositories;

/// <summary>
/// One repository per entity type, all on the one scoped context, so Commit saves what any of
/// them changed.
/// </summary>
public class UnitOfWork : IUnitOfWork, IDisposable
{
    private readonly SystemManagementContext _dbContext;
    private readonly IMapper _mapper;
    /// <summary>
    /// Values are RepositoryAsync&lt;T&gt; instances stored as object and cast back on return.
    /// </summary>
    private readonly Dictionary<Type, object> _repositories = new();

    public UnitOfWork(SystemManagementContext dbContext, IMapper mapper)
    {
        _dbContext = dbContext;
        _mapper = mapper;
    }

    public IRepositoryAsync<TEntity> Repository<TEntity>() where TEntity : BaseEntity
    {
        if (!_repositories.TryGetValue(typeof(TEntity), out var repository))
        {
            repository = new RepositoryAsync<TEntity>(_dbContext, _mapper);
            _repositories[typeof(TEntity)] = repository;
        }

        return (IRepositoryAsync<TEntity>)repository;
    }

    public Task<int> Commit(CancellationToken cancellationToken) => _dbContext.SaveChangesAsync(cancellationToken);

    public Task Rollback()
    {
        // This only drops changes that are still unsaved, and rows already written by Commit stay
        // in place.
        _dbContext.ChangeTracker.Clear();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Disposing the unit of work also disposes the shared context.
    /// </summary>
    public void Dispose() => _dbContext.Dispose();
}
