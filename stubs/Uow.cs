// Stand-in for ABP's Volo.Abp.Uow: the in-memory store applies changes at once, so a unit of work only records how it ended.
using System.Data;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Uow;

public class AbpUnitOfWorkOptions
{
    public bool IsTransactional { get; set; }

    public IsolationLevel? IsolationLevel { get; set; }

    public int? Timeout { get; set; }
}

public interface IUnitOfWork : IDisposable
{
    bool IsCompleted { get; }

    bool IsRolledBack { get; }

    Task CompleteAsync(CancellationToken cancellationToken = default);

    Task RollbackAsync(CancellationToken cancellationToken = default);
}

public interface IUnitOfWorkManager
{
    /// <summary>
    /// Host part: the unit of work of the current async flow, or null.
    /// </summary>
    IUnitOfWork Current { get; }

    IUnitOfWork Begin(AbpUnitOfWorkOptions options, bool requiresNew = false);
}

public class UnitOfWorkManager : IUnitOfWorkManager, ISingletonDependency
{
    private readonly AsyncLocal<IUnitOfWork> _current = new();

    public IUnitOfWork Current => _current.Value;

    public IUnitOfWork Begin(AbpUnitOfWorkOptions options, bool requiresNew = false)
    {
        var outer = _current.Value;
        var unitOfWork = new UnitOfWork(() => _current.Value = outer);
        _current.Value = unitOfWork;
        return unitOfWork;
    }

    private sealed class UnitOfWork(Action onDispose) : IUnitOfWork
    {
        public bool IsCompleted { get; private set; }

        public bool IsRolledBack { get; private set; }

        public Task CompleteAsync(CancellationToken cancellationToken = default)
        {
            IsCompleted = true;
            return Task.CompletedTask;
        }

        public Task RollbackAsync(CancellationToken cancellationToken = default)
        {
            IsRolledBack = true;
            return Task.CompletedTask;
        }

        public void Dispose() => onDispose();
    }
}
