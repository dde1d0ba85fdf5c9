// Stand-in for ABP's Volo.Abp.Ddd.Domain (Volo.Abp.Linq): the async query executer, here running the query in memory.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Linq;

public interface IAsyncQueryableExecuter
{
    Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
}

public class AsyncQueryableExecuter : IAsyncQueryableExecuter, ISingletonDependency
{
    /// <summary>
    /// Runs the query synchronously and ignores the token, unlike ABP, which hands off to the query
    /// provider's async methods.
    /// </summary>
    public Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
        => Task.FromResult(queryable.Count());

    public Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
        => Task.FromResult(queryable.ToList());

    public Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
        => Task.FromResult(queryable.FirstOrDefault());
}
