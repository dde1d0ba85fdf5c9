// Stand-in for ABP's Volo.Abp.Localization: the module, its options and the resource name attribute.
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Modularity;

namespace Volo.Abp.Localization;

/// <summary>
/// Makes IStringLocalizerFactory available through Microsoft.Extensions.Localization.
/// </summary>
public class AbpLocalizationModule : AbpModule
{
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddLocalization();
    }
}

public class AbpLocalizationOptions
{
    public LocalizationResourceDictionary Resources { get; } = new();

    public Type DefaultResourceType { get; set; }
}

public class LocalizationResourceDictionary : Dictionary<Type, LocalizationResource>
{
    public LocalizationResource Add<TResource>(string defaultCultureName = null)
    {
        var resource = new LocalizationResource(typeof(TResource), defaultCultureName);
        Add(typeof(TResource), resource);
        return resource;
    }
}

public class LocalizationResource(Type resourceType, string defaultCultureName)
{
    public Type ResourceType { get; } = resourceType;

    public string DefaultCultureName { get; } = defaultCultureName;

    public List<string> VirtualJsonPaths { get; } = new();

    /// <summary>
    /// Only records the path; nothing here loads JSON texts, whereas ABP reads them from the
    /// virtual file system.
    /// </summary>
    public LocalizationResource AddVirtualJson(string virtualPath)
    {
        VirtualJsonPaths.Add(virtualPath);
        return this;
    }
}

[AttributeUsage(AttributeTargets.Class)]
public class LocalizationResourceNameAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
