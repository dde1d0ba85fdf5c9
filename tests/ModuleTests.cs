/*
 * Starts the test app once to confirm the module registers its helper and HTTP services, all
 * resolvable. It also checks that the module set EncryptionConverter's encrypt and decrypt
 * functions, which EfCoreTests relies on.
 */
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Oblalix.Web.Common.Tests;

public class ModuleTests
{
    [Fact]
    public void Module_starts_resolves_its_services_and_sets_the_encryption_hooks()
    {
        using var app = TestApp.Start();

        Assert.NotNull(app.ServiceProvider.GetRequiredService<IAppHelper>());
        Assert.NotNull(app.ServiceProvider.GetRequiredService<IFakeHelper>());
        Assert.NotNull(app.ServiceProvider.GetRequiredService<IUniqueIdHelper>());
        Assert.NotNull(app.ServiceProvider.GetRequiredService<IWordHelper>());
        Assert.NotNull(app.ServiceProvider.GetRequiredService<ILookupFilterHelper>());
        Assert.NotNull(app.ServiceProvider.GetRequiredService<IHttpClientService>());

        // The round trip shows that the two functions use the same key.
        var cipher = EncryptionConverter.EncryptFunc("secret");
        Assert.NotEqual("secret", cipher);
        Assert.Equal("secret", EncryptionConverter.DecryptFunc(cipher));
    }
}
