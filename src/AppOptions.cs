/*
 * Holds the default remote service URL, which is empty unless configured.
 */
namespace Oblalix.Web.Common;

public class AppOptions
{
    public string DefaultRemoteServiceUrl { get; set; }="";
}
