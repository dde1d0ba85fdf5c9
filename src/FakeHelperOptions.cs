/*
 * Settings for FakeHelper; setting IsEmpty makes its generators return empty values.
 */
namespace Oblalix.Web.Common;

public class FakeHelperOptions
{
    public string Culture { get; set; } = "en";
    
    public bool IsEmpty { get; set;}
}
