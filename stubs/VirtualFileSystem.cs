// Stand-in for ABP's Volo.Abp.VirtualFileSystem: the options that keep the embedded file sets.
using System.Reflection;

namespace Volo.Abp.VirtualFileSystem;

public interface IVirtualFileProvider
{
}

public class AbpVirtualFileSystemOptions
{
    public VirtualFileSetList FileSets { get; } = new();
}

public class VirtualFileSetList : List<(Assembly Assembly, string BaseNamespace)>
{
    public void AddEmbedded<T>(string baseNamespace = null) => Add((typeof(T).Assembly, baseNamespace));
}
