namespace Oblalix.Net.Basic;

/// <summary>
/// Marks a property as one that is exported.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class ExportAttribute : Attribute
{
}
