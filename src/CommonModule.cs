/*
 * Registers this library's services and settings with the ABP module system. ConfigureServices
 * adds the FakeHelper singleton and embeds the assembly's files in the virtual file system, so the
 * JSON under /Localization/Base can be found. It registers the Base localization resource with
 * zh-Hans as its default culture and maps "Base" error codes to it. It also defines the named "yq"
 * HttpClient with retry and timeout policies. OnApplicationInitialization then wires the static
 * EncryptionConverter delegates to the container's IStringEncryptionService, so those delegates
 * work only after initialization has run.
 */
using Oblalix.Web.Common.Localization;
using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Localization;
using Volo.Abp.Localization.ExceptionHandling;
using Volo.Abp.Modularity;
using Volo.Abp.Security.Encryption;
using Volo.Abp.VirtualFileSystem;
using Polly;
using Polly.Extensions.Http;
using Polly.Retry;
using Polly.Timeout;
using Volo.Abp.Validation.Localization;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Oblalix.Net.Basic;

namespace Oblalix.Web.Common;

/// <summary>
/// 本常用包模块
/// </summary>
[DependsOn(
    typeof(AbpLocalizationModule)
    )]
public class CommonModule : AbpModule
{
    /// <inheritdoc/>
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddSingleton<FakeHelper>();
        Configure<AbpVirtualFileSystemOptions>(options =>
        {
            options.FileSets.AddEmbedded<CommonModule>("Oblalix.Web.Common");
        });

        Configure<AbpLocalizationOptions>(options =>
        {
            options.Resources
                .Add<BaseLocalizationResource>("zh-Hans")
                .AddVirtualJson("/Localization/Base");

            // Text lookups that name no resource use AbpValidationResource, not the Base resource
            // registered above.
            options.DefaultResourceType = typeof(AbpValidationResource);
        });

        Configure<AbpExceptionLocalizationOptions>(options =>
        {
            // Exception error codes whose namespace part is "Base" are localized from
            // BaseLocalizationResource.
            options.MapCodeNamespace("Base", typeof(BaseLocalizationResource));
        });

        // A 60-second timeout applied to each attempt, because it is added after the retry
        // handler.
        AsyncTimeoutPolicy<HttpResponseMessage> timeout = Policy.TimeoutAsync<HttpResponseMessage>(60);
        // Handles network failures, 5xx and 408 responses, with linear waits of 1, 2, ..., 12
        // seconds, which adds up to 78 seconds of waiting over 12 retries.
        AsyncRetryPolicy<HttpResponseMessage> retry = HttpPolicyExtensions
          .HandleTransientHttpError()
          .WaitAndRetryAsync(12, retryAttempt => TimeSpan.FromSeconds(retryAttempt));

        // Clients created by the factory under the name "yq" send Accept: application/json on
        // every request.
        context.Services.AddHttpClient("yq", c =>
        {
            c.DefaultRequestHeaders.Add("Accept", "application/json");
        })
            .AddPolicyHandler(retry)
            .AddPolicyHandler(request => timeout);
        
    }

    /// <inheritdoc/>
    public override void OnApplicationInitialization(ApplicationInitializationContext context)
    {
        IStringEncryptionService encryptionService = context.ServiceProvider.GetRequiredService<IStringEncryptionService>();
        // Null or empty strings pass through unchanged, without calling the service. The service
        // instance is resolved once and captured by both delegates.
        EncryptionConverter.EncryptFunc = s => string.IsNullOrEmpty(s) ? s : encryptionService.Encrypt(s);
        EncryptionConverter.DecryptFunc = s => string.IsNullOrEmpty(s) ? s : encryptionService.Decrypt(s);
    }
}
