/*
 * Hands out HttpClient instances from the factory's "yq" named registration, optionally with a
 * base address applied.
 */
using System;
using Volo.Abp.DependencyInjection;
using Microsoft.Extensions.Logging;
using Polly;
using Polly.Extensions.Http;
using System.Net.Http;
using System.Net.Http.Json;

namespace Oblalix.Web.Common;

public class HttpClientService : IHttpClientService, ISingletonDependency
{
    private readonly IHttpClientFactory _httpClientFactory;

    public HttpClientService(
        IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
    }
    
    /// <summary>
    /// 获取预配置的HttpClient实例
    /// </summary>
    /// <param name="baseAddress">基础地址(可选)</param>
    /// <returns>配置好的HttpClient</returns>
    public HttpClient GetHttpClient(string baseAddress)
    {
        // Each call gets a new client from the factory, so setting BaseAddress affects only this
        // caller's instance.
        var client = _httpClientFactory.CreateClient("yq");
        if (!string.IsNullOrWhiteSpace(baseAddress))
        {
            // Only absolute URIs are accepted, and a relative or malformed address throws. A null
            // or blank argument leaves the client's BaseAddress as the factory produced it.
            if (Uri.TryCreate(baseAddress, UriKind.Absolute, out var uri))
            {
                client.BaseAddress = uri;
            }
            else
            {
                throw new ArgumentException($"无效的基础地址: {baseAddress}", nameof(baseAddress));
            }
        }

        return client;
    }
}
