/*
 * Contract that hands out an HttpClient for a given base address.
 */
namespace Oblalix.Web.Common;

public interface IHttpClientService
{
    HttpClient GetHttpClient(string baseAddress);
}
