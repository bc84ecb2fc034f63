using Ardalis.Specification;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using SystemManagement.Application.Interfaces;
using SystemManagement.Domain.Interfaces;
using SystemManagement.Infrastructure.Contexts;

namespace SystemManagement.Infrastructure.Repositories;

/// <summary>
/// Queries and changes one entity set of the shared context; nothing is saved until the unit of
/// work commits. Entities come back tracked, so changes to them are saved by that commit.
/// </summary>
public class RepositoryAsync<T> : IRepositoryAsync<T> where T : class, IEntity
{
    private readonly SystemManagementContext _dbContext;
    private readonly IMapper _mapper;

    public RepositoryAsync(SystemManagementContext dbContext, IMapper mapper)
    {
        _dbContext = dbContext;
        _mapper = mapper;
    }

    public IQueryable<T> Entities => _dbContext.Set<T>();

    public async Task<T> WithSpecAsync(Specification<T> spec, CancellationToken cancellationToken = default) =>
        (await Specify(spec).FirstOrDefaultAsync(cancellationToken))!;

    public async Task<TOutput> WithSpecAsync<TOutput>(Specification<T> spec, CancellationToken cancellationToken = default)
    {
        var entity = await ForMapping(spec).FirstOrDefaultAsync(cancellationToken);
        return entity is null ? default! : _mapper.Map<TOutput>(entity);
    }

    public Task<List<T>> GetAllAsync() => _dbContext.Set<T>().ToListAsync();

    public IQueryable<T> Specify(Specification<T> spec) => SpecificationEvaluator.GetQuery(_dbContext.Set<T>(), spec);

    public Task<List<T>> GetPagedResponseAsync(int pageNumber, int pageSize) =>
        _dbContext.Set<T>().Skip((pageNumber - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync();

    public Task<List<T>> ListWithSpecAsync(Specification<T> spec, CancellationToken cancellationToken = default) =>
        Specify(spec).ToListAsync(cancellationToken);

    public async Task<List<TOutput>> ListWithSpecAsync<TOutput>(Specification<T> spec, CancellationToken cancellationToken = default) =>
        _mapper.Map<List<TOutput>>(await ForMapping(spec).ToListAsync(cancellationToken));

    public async Task<T> AddAsync(T entity)
    {
        await _dbContext.Set<T>().AddAsync(entity);
        return entity;
    }

    public Task DeleteAsync(T entity)
    {
        _dbContext.Set<T>().Remove(entity);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The maps are run in memory (some read computed properties), so the entity's references
    /// are loaded as a projection in the database would have joined them: the mapping profiles
    /// read names through them (role name, organisation, value type, registrant, election…).
    /// </summary>
    private IQueryable<T> ForMapping(Specification<T> spec)
    {
        var query = Specify(spec).AsNoTracking();
        foreach (var navigation in _dbContext.Model.FindEntityType(typeof(T))!.GetNavigations().Where(n => !n.IsCollection))
        {
            query = query.Include(navigation.Name);
        }

        return query;
    }
}
