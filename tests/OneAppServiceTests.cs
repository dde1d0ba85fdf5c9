/*
 * Runs the shared CRUD base through BookAppService against the test app's in-memory book store.
 * Each test gets a fresh app and seeds its own rows, then checks filtering, sorting and paging,
 * the other reads, cloning, hard deletes, bulk writes with tenant stamping, and how
 * TryTransactionAsync ends its unit of work. Tenant-sensitive calls run inside
 * CurrentTenant.Change, which lasts until its using block ends.
 */
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.MultiTenancy;
using Volo.Abp.Uow;
using Xunit;

namespace Oblalix.Web.Common.Tests;

public class OneAppServiceTests : IDisposable
{
    /// <summary>
    /// Static random ids keep the two tenants distinct from each other and from no tenant.
    /// </summary>
    private static readonly Guid TenantA = Guid.NewGuid();
    private static readonly Guid TenantB = Guid.NewGuid();
    private readonly IAbpApplicationWithInternalServiceProvider _app = TestApp.Start();

    /// <summary>
    /// Resolved on each access from the per-test app, so every call sees the same store.
    /// </summary>
    private BookAppService Service => _app.ServiceProvider.GetRequiredService<BookAppService>();
    private IRepository<Book, Guid> Repository => _app.ServiceProvider.GetRequiredService<IRepository<Book, Guid>>();
    private ICurrentTenant CurrentTenant => _app.ServiceProvider.GetRequiredService<ICurrentTenant>();

    public void Dispose() => _app.Dispose();

    private async Task<List<Book>> SeedAsync(int count, Guid? tenantId = null)
    {
        // Odd i gives "Dune i" and even i gives "Emma i", with price i*10 and creation on 1
        // January plus i-1 days. Later creation means a higher i.
        var books = Enumerable.Range(1, count).Select(i => new Book(Guid.NewGuid())
        {
            Name = (i % 2 == 0 ? "Emma " : "Dune ") + i,
            Price = i * 10,
            TenantId = tenantId,
            CreationTime = new DateTime(2024, 1, i)
        }).ToList();
        await Repository.InsertManyAsync(books);
        return books;
    }

    [Fact]
    public async Task GetList_narrows_by_predicate_and_filter_then_sorts_and_pages()
    {
        await SeedAsync(8);

        // Price > 10 drops Dune 1, and the Name filter keeps Dune 3, 5 and 7. Price desc orders
        // them 7, 5, 3, and skipping 1 with at most 2 leaves Dune 5 and Dune 3.
        var result = await Service.GetListAsync(new KeywordLookupInput(1, 2)
        {
            Predicate = "Price > 10",
            AndFilter = new Dictionary<string, object> { ["Name"] = "Dune" },
            Sorting = "Price desc"
        });
        // A decimal filter value becomes an equality check, so only the 30 price matches.
        var byPrice = await Service.GetListAsync(new KeywordLookupInput { AndFilter = new Dictionary<string, object> { ["Price"] = 30m } });

        // TotalCount counts every match before paging.
        Assert.Equal(3, result.TotalCount);
        Assert.Equal(new[] { "Dune 5", "Dune 3" }, result.Items.Select(x => x.Name));
        Assert.Equal(new[] { "Dune 3" }, byPrice.Items.Select(x => x.Name));
    }

    [Fact]
    public async Task GetList_without_sorting_gives_newest_first_and_counts_none_for_no_match()
    {
        await SeedAsync(3);

        var result = await Service.GetListAsync(new KeywordLookupInput());
        var none = await Service.GetListAsync(new KeywordLookupInput
        {
            AndFilter = new Dictionary<string, object> { ["Name"] = "Zed", ["Price"] = " " }
        });

        // With no sorting, rows come newest first by creation time.
        Assert.Equal(new[] { "Dune 3", "Emma 2", "Dune 1" }, result.Items.Select(x => x.Name));
        Assert.Equal(0, none.TotalCount);
        Assert.Empty(none.Items);
    }

    [Fact]
    public async Task Other_reads_give_all_rows_one_row_and_the_rows_of_the_ids()
    {
        var books = await SeedAsync(3);

        Assert.Equal(3, (await Service.GetListNopagedAsync()).Count);
        Assert.Equal("Emma 2", (await Service.GetAsync(books[1].Id)).Name);
        // The unknown id is skipped without error. The order of the results is not relied on, so
        // the test sorts them.
        var byIds = await Service.GetListByMultipleIdAsync(new[] { books[0].Id, books[2].Id, Guid.NewGuid() });
        Assert.Equal(new[] { "Dune 1", "Dune 3" }, byIds.Select(x => x.Name).OrderBy(x => x));
        // A null id list gives an empty list.
        Assert.Empty(await Service.GetListByMultipleIdAsync(null));
    }

    [Fact]
    public async Task Clone_creates_a_new_row_with_a_new_id_and_unique_id()
    {
        var book = (await SeedAsync(1))[0];
        book.UniqueId = "original";

        // The clone is a new row with its own id and a new unique id, copying other fields such as
        // the name.
        var clone = await Service.CloneItemAsync(book.Id);

        Assert.NotEqual(book.Id, clone.Id);
        Assert.NotEqual(Guid.Empty, clone.Id);
        Assert.False(string.IsNullOrEmpty(clone.UniqueId));
        Assert.NotEqual("original", clone.UniqueId);
        Assert.Equal(book.Name, clone.Name);
        Assert.Equal(2, (await _app.AllBooksAsync()).Count);
    }

    [Fact]
    public async Task Hard_deletes_remove_rows_for_good()
    {
        var books = await SeedAsync(3);

        Assert.True(await Service.HardDeleteAsync(books[0].Id));
        // A row can be hard deleted by its id or by its DTO.
        Assert.True(await Service.HardDeleteAsync(await Service.GetAsync(books[1].Id)));

        Assert.Equal(new[] { books[2].Id }, (await _app.AllBooksAsync()).Select(x => x.Id));
    }

    [Fact]
    public async Task HardDeleteMany_counts_the_rows_it_removed_within_the_callers_tenant()
    {
        var mine = await SeedAsync(2, TenantA);
        var theirs = await SeedAsync(1, TenantB);

        using (CurrentTenant.Change(TenantA))
        {
            // An empty id list removes nothing and returns 0.
            Assert.Equal(0, await Service.HardDeleteManyAsync(Array.Empty<Guid>()));
            // Only mine[0] is removed. The other tenant's row, its duplicate and the unknown id
            // count for nothing, so the result is 1.
            Assert.Equal(1, await Service.HardDeleteManyAsync(new[] { mine[0].Id, theirs[0].Id, theirs[0].Id, Guid.NewGuid() }));
        }

        Assert.Equal(new[] { mine[1].Id, theirs[0].Id }, (await _app.AllBooksAsync()).Select(x => x.Id));
    }

    [Fact]
    public async Task Bulk_writes_count_their_rows_and_stamp_the_current_tenant()
    {
        using (CurrentTenant.Change(TenantA))
        {
            Assert.Equal(2, await Service.CreateManyItemAsync(new[] { new CreateBookDto { Name = "a" }, new CreateBookDto { Name = "b" } }));
            // Inside a tenant, the current tenant replaces the TenantB the DTO carries, as the
            // check on stored rows shows.
            Assert.Equal(1, await Service.CreateManyDataAsync(new[] { new BookDto { Id = Guid.NewGuid(), Name = "c", TenantId = TenantB } }));

            var rows = await Service.GetListNopagedAsync();
            rows.ForEach(x => x.Price = 5);
            // The three rows come from the listing, so every row exists and each update is
            // counted.
            Assert.Equal(3, await Service.UpdateManyListAsync(rows));
            Assert.Equal(1, await Service.UpdateManyOutputAsync(new[] { rows[0] }));
        }

        var stored = await _app.AllBooksAsync();
        Assert.Equal(3, stored.Count);
        Assert.All(stored, x => Assert.Equal(TenantA, x.TenantId));
        Assert.All(stored, x => Assert.Equal(5, x.Price));
    }

    [Fact]
    public async Task Bulk_writes_outside_a_tenant_keep_the_mapped_tenant()
    {
        // With no current tenant, the tenant from the DTO is kept.
        Assert.Equal(1, await Service.CreateManyDataAsync(new[] { new BookDto { Id = Guid.NewGuid(), Name = "c", TenantId = TenantB } }));

        Assert.Equal(TenantB, (await _app.AllBooksAsync()).Single().TenantId);
    }

    [Fact]
    public async Task TryTransaction_completes_a_good_action_and_rolls_back_a_failing_one()
    {
        var uowManager = _app.ServiceProvider.GetRequiredService<IUnitOfWorkManager>();
        IUnitOfWork good = null, bad = null;

        // The unit of work is captured inside the action, because once TryTransactionAsync
        // disposes it, Current goes back to the outer one.
        await Service.RunInTransactionAsync(() => { good = uowManager.Current; return Task.CompletedTask; });
        var error = await Assert.ThrowsAsync<UserFriendlyException>(() => Service.RunInTransactionAsync(() =>
        {
            bad = uowManager.Current;
            throw new InvalidOperationException("boom");
        }));

        Assert.True(good.IsCompleted);
        Assert.False(good.IsRolledBack);
        // The failing action's unit of work is rolled back and never completed.
        Assert.True(bad.IsRolledBack);
        Assert.False(bad.IsCompleted);
        // The original exception is wrapped in a UserFriendlyException carrying this code, and its
        // message keeps the original text.
        Assert.Equal("50520008", error.Code);
        Assert.Contains("boom", error.Message);
    }
}
