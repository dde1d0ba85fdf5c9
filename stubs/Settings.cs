// Stand-in for ABP's Volo.Abp.Settings: setting definitions and their providers.
namespace Volo.Abp.Settings;

public class SettingDefinition
{
    public string Name { get; }

    public string DefaultValue { get; set; }

    public bool IsVisibleToClients { get; set; }

    public bool IsInherited { get; set; }

    public bool IsEncrypted { get; set; }

    public List<string> Providers { get; } = new();

    /// <summary>
    /// Unlike ABP's constructor, this one takes no display name or description between the default
    /// value and the visibility flag.
    /// </summary>
    public SettingDefinition(string name, string defaultValue = null, bool isVisibleToClients = false, bool isInherited = true, bool isEncrypted = false)
    {
        Name = Check.NotNullOrWhiteSpace(name, nameof(name));
        DefaultValue = defaultValue;
        IsVisibleToClients = isVisibleToClients;
        IsInherited = isInherited;
        IsEncrypted = isEncrypted;
    }

    public virtual SettingDefinition WithProviders(params string[] providers)
    {
        Providers.AddRange(providers);
        return this;
    }
}

public interface ISettingDefinitionContext
{
    void Add(params SettingDefinition[] definitions);
}

/// <summary>
/// Host part: keeps the definitions by name; a later definition of a name replaces the earlier one.
/// </summary>
public class SettingDefinitionContext : ISettingDefinitionContext
{
    public Dictionary<string, SettingDefinition> Settings { get; } = new();

    public void Add(params SettingDefinition[] definitions)
    {
        foreach (var definition in definitions)
        {
            Settings[definition.Name] = definition;
        }
    }
}

public abstract class SettingDefinitionProvider
{
    public abstract void Define(ISettingDefinitionContext context);
}
