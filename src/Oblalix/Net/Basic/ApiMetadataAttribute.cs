namespace Oblalix.Net.Basic;

/// <summary>
/// Marks an API action with its number; ApiMetadataResponseHeaderFilter sends it as the X-Api-Number header.
/// </summary>
[AttributeUsage(AttributeTargets.Method, Inherited = true)]
public class ApiMetadataAttribute : Attribute
{
    public string Number { get; set; }
}
