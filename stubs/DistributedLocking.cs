// Stand-in for ABP's Volo.Abp.DistributedLocking.Abstractions: an in-process lock per name on KeyedLock.
using Volo.Abp.DependencyInjection;
using Volo.Abp.Threading;

namespace Volo.Abp.DistributedLocking;

public interface IAbpDistributedLockHandle : IAsyncDisposable
{
}

public interface IAbpDistributedLock
{
    /// <summary>
    /// Returns null when the name stays held by another caller for the whole timeout.
    /// </summary>
    Task<IAbpDistributedLockHandle> TryAcquireAsync(string name, TimeSpan timeout = default, CancellationToken cancellationToken = default);
}

public class LocalAbpDistributedLock : IAbpDistributedLock, ISingletonDependency
{
    public async Task<IAbpDistributedLockHandle> TryAcquireAsync(string name, TimeSpan timeout = default, CancellationToken cancellationToken = default)
    {
        var releaser = await KeyedLock.TryLockAsync("AbpDistributedLock:" + Check.NotNullOrWhiteSpace(name, nameof(name)), timeout, cancellationToken);
        return releaser == null ? null : new Handle(releaser);
    }

    private sealed class Handle(IDisposable releaser) : IAbpDistributedLockHandle
    {
        public ValueTask DisposeAsync()
        {
            releaser.Dispose();
            return ValueTask.CompletedTask;
        }
    }
}
