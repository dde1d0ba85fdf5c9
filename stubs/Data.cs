// Stand-in for ABP's Volo.Abp.Data: extra properties and the data filters.
using System.Collections.Immutable;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Data;

public class ExtraPropertyDictionary : Dictionary<string, object>
{
}

public interface IDataFilter
{
    IDisposable Disable<TFilter>() where TFilter : class;

    bool IsEnabled<TFilter>() where TFilter : class;
}

/// <summary>
/// Every filter is on until disabled; a Disable lasts until disposed, within the current async flow.
/// </summary>
public class DataFilter : IDataFilter, ISingletonDependency
{
    private readonly AsyncLocal<ImmutableHashSet<Type>> _disabled = new();

    public IDisposable Disable<TFilter>() where TFilter : class
    {
        var previous = _disabled.Value ?? ImmutableHashSet<Type>.Empty;
        _disabled.Value = previous.Add(typeof(TFilter));
        return new DisposeAction(() => _disabled.Value = previous);
    }

    public bool IsEnabled<TFilter>() where TFilter : class
        => _disabled.Value?.Contains(typeof(TFilter)) != true;
}
