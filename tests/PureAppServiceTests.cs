/*
 * Tests a book application service and the paging extension methods against a freshly started ABP
 * application. xUnit builds a new class instance for each test, so every test starts its own
 * application in the field initializer and shuts it down in Dispose, and no data carries over
 * between tests. Service and Repository are resolved from the root provider on each access. Stored
 * rows are read back through AllBooksAsync, which also returns soft-deleted rows, so a deletion
 * can be told apart from a soft-delete flag.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Linq;
using Volo.Abp.MultiTenancy;
using Xunit;

namespace Oblalix.Web.Common.Tests;

public class PureAppServiceTests : IDisposable
{
    private readonly IAbpApplicationWithInternalServiceProvider _app = TestApp.Start();

    private BookPureAppService Service => _app.ServiceProvider.GetRequiredService<BookPureAppService>();
    private IRepository<Book, Guid> Repository => _app.ServiceProvider.GetRequiredService<IRepository<Book, Guid>>();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task CreateManyItem_inserts_every_input_in_chunks_with_the_tenant()
    {
        var tenant = Guid.NewGuid();
        // The return value must count all 250 inserts, and the second call checks that an empty
        // list gives 0 rather than failing.
        var inputs = Enumerable.Range(0, 250).Select(i => new BookDto { Name = "b" + i }).ToList();

        // Change sets the current tenant until the using block ends, so every row created inside
        // must carry this tenant id, as checked below.
        using (_app.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(tenant))
        {
            Assert.Equal(250, await Service.CreateManyItemAsync(inputs));
            Assert.Equal(0, await Service.CreateManyItemAsync(new List<BookDto>()));
        }

        var rows = await _app.AllBooksAsync();
        Assert.Equal(250, rows.Count);
        Assert.All(rows, x => Assert.Equal(tenant, x.TenantId));
    }

    [Fact]
    public async Task HardDelete_removes_soft_delete_rows_for_good_and_is_false_for_an_unknown_id()
    {
        // The third book belongs to its own tenant, so a delete run under a different tenant must
        // not reach it.
        var books = new[] { new Book(Guid.NewGuid()), new Book(Guid.NewGuid()), new Book(Guid.NewGuid()) { TenantId = Guid.NewGuid() } };
        await Repository.InsertManyAsync(books);

        // An unknown id gives false rather than an exception.
        Assert.False(await Service.HardDeleteAsync(Guid.NewGuid()));
        Assert.True(await Service.HardDeleteAsync(books[0].Id));
        using (_app.ServiceProvider.GetRequiredService<ICurrentTenant>().Change(Guid.NewGuid()))
        {
            // Under a random tenant the third book is not matched, so the count is 0.
            Assert.Equal(0, await Service.HardDeleteManyAsync(new[] { books[2].Id }));
        }
        // Outside the tenant scope both remaining books are removed and the unknown id is skipped:
        // 2.
        Assert.Equal(2, await Service.HardDeleteManyAsync(new[] { books[1].Id, books[2].Id, Guid.NewGuid() }));

        // The set is empty even with the soft-delete filter off, which shows the rows were
        // physically removed.
        Assert.Empty(await _app.AllBooksAsync());
    }

    [Fact]
    public async Task Paging_helpers_count_order_page_and_apply_the_predicate()
    {
        var executer = _app.ServiceProvider.GetRequiredService<IAsyncQueryableExecuter>();
        var query = Enumerable.Range(1, 5).Select(i => new BookDto { Name = "b" + i, Price = i }).AsQueryable();

        // With no Sorting the default key orders Price descending (5,4,3,2,1). Skipping 1 and
        // taking 2 gives 4,3, and TotalCount is taken before paging: 5.
        var byDefault = await executer.ApplyPagedResultAsync(query, new PagedAndSortedResultRequestDto { SkipCount = 1, MaxResultCount = 2 }, x => x.Price);
        // A Sorting string replaces the default key, so Name ascending gives b1,b2.
        var bySorting = await executer.ApplyPagedResultAsync(query, new PagedAndSortedResultRequestDto { Sorting = "Name", MaxResultCount = 2 }, x => x.Price);
        // Passing false makes the default order ascending, so the single item has Price 1.
        var ascending = await executer.ApplyPagedResultAsync(query, new PagedAndSortedResultRequestDto { MaxResultCount = 1 }, x => x.Price, false);
        // The predicate string keeps Prices 4 and 5 (total 2), which stay in the default
        // descending order 5,4.
        var byPredicate = await executer.ApplyPredicatePagedResultAsync(query, new KeywordLookupInput { Predicate = "Price >= 4" }, x => x.Price);
        var empty = await executer.ApplyPagedResultAsync(query.Where(x => x.Price > 9), new PagedAndSortedResultRequestDto(), x => x.Price);

        Assert.Equal(5, byDefault.TotalCount);
        Assert.Equal(new[] { 4m, 3m }, byDefault.Items.Select(x => x.Price));
        Assert.Equal(new[] { "b1", "b2" }, bySorting.Items.Select(x => x.Name));
        Assert.Equal(1m, ascending.Items.Single().Price);
        Assert.Equal(2, byPredicate.TotalCount);
        Assert.Equal(new[] { 5m, 4m }, byPredicate.Items.Select(x => x.Price));
        Assert.Equal(0, empty.TotalCount);
        Assert.Empty(empty.Items);
    }
}
