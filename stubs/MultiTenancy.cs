// Stand-in for ABP's Volo.Abp.MultiTenancy: the multi-tenant marker and the current tenant.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.MultiTenancy;

public interface IMultiTenant
{
    Guid? TenantId { get; }
}

public interface ICurrentTenant
{
    Guid? Id { get; }

    IDisposable Change(Guid? id);
}

/// <summary>
/// The current tenant of the async flow; Change lasts until the returned object is disposed.
/// </summary>
public class CurrentTenant : ICurrentTenant, ISingletonDependency
{
    private readonly AsyncLocal<Guid?> _id = new();

    public Guid? Id => _id.Value;

    public IDisposable Change(Guid? id)
    {
        var previous = _id.Value;
        _id.Value = id;
        return new DisposeAction(() => _id.Value = previous);
    }
}
