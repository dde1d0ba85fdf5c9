/*
 * Provides the host module and helpers that the tests use to run the library inside a real ABP
 * application. Start builds the application from TestModule and initializes it, and the caller
 * owns and disposes the returned instance. AllBooksAsync reads every stored Book with the
 * soft-delete filter turned off while the query runs.
 */
using Microsoft.Extensions.DependencyInjection;
using Oblalix.Web.Common;
using Volo.Abp;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Data;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;
using Volo.Abp.Security.Encryption;

namespace Oblalix.Web.Common.Tests;

/// <summary>
/// The host a caller of the library would write: a module on CommonModule and the ABP stand-in.
/// </summary>
[DependsOn(typeof(CommonModule), typeof(AbpDddApplicationModule))]
public class TestModule : AbpModule
{
    /// <summary>
    /// Sets the options the library's services read: AutoMapper profiles from this assembly, a pass
    /// phrase for string encryption, and a worker id for UniqueIdOptions.
    /// </summary>
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<AbpAutoMapperOptions>(options => options.AddMaps<TestModule>());
        Configure<AbpStringEncryptionOptions>(options => options.DefaultPassPhrase = "test pass phrase");
        Configure<UniqueIdOptions>(options => options.WorkerId = 37);
    }
}

public static class TestApp
{
    public static IAbpApplicationWithInternalServiceProvider Start()
    {
        var app = AbpApplicationFactory.Create<TestModule>();
        // Initialize runs module initialization and must finish before services are resolved from
        // the provider.
        app.Initialize();
        return app;
    }

    /// <summary>
    /// Every stored book, soft-deleted ones included.
    /// </summary>
    public static async Task<List<Book>> AllBooksAsync(this IAbpApplicationWithInternalServiceProvider app)
    {
        // Disable returns a handle that restores the filter when disposed. The query is lazy, so
        // ToList must run inside this using block, or the filter would apply again.
        using (app.ServiceProvider.GetRequiredService<IDataFilter>().Disable<ISoftDelete>())
        {
            return (await app.ServiceProvider.GetRequiredService<IRepository<Book, Guid>>().GetQueryableAsync()).ToList();
        }
    }
}
