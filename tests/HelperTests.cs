/*
 * Checks the helpers the module registers: the filter-to-predicate builder and the lookup input's
 * cache key, id and ID-code generation, text helpers, the unique id generator, and the fake data
 * helper. Each test resolves its helpers from an app that the class starts per test and disposes
 * afterwards.
 */
using System.Text.RegularExpressions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Volo.Abp;
using Volo.Abp.DistributedLocking;
using Xunit;

namespace Oblalix.Web.Common.Tests;

public class HelperTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own app and its own
    /// services.
    /// </summary>
    private readonly IAbpApplicationWithInternalServiceProvider _app = TestApp.Start();

    private T Get<T>() => _app.ServiceProvider.GetRequiredService<T>();

    public void Dispose() => _app.Dispose();

    [Fact]
    public async Task AndFilter_becomes_a_predicate_and_the_input_a_cache_key()
    {
        var filter = new Dictionary<string, object>
        {
            ["Age"] = 3, ["Enabled"] = true, ["Name"] = "a\"b\\c", [" "] = "x", ["Blank"] = " ", ["Null"] = null, ["Id"] = 5L
        };

        // Numbers and booleans become Equals checks, strings become Contains checks with quotes
        // and backslashes escaped, and a long goes through Convert.ToString before Contains. A
        // blank key, a blank string value and a null value add nothing. Clauses keep the
        // dictionary's order.
        Assert.Equal("Age.Equals(3) and Enabled.Equals(true) and Name.Contains(\"a\\\"b\\\\c\") and Convert.ToString(Id).Contains(\"5\")",
            await Get<ILookupFilterHelper>().AndFilterToPredicate(filter));
        Assert.Equal("", await Get<ILookupFilterHelper>().AndFilterToPredicate(new Dictionary<string, object>()));
        Assert.Equal("", await Get<ILookupFilterHelper>().AndFilterToPredicate(null));
        // The key joins predicate, filter, the two paging numbers and sorting with underscores, so
        // the defaults show as 0 and 10.
        Assert.Equal("__abc_0_10_", new KeywordLookupInput { Filter = "abc" }.ToString());
        Assert.Equal("_P>1__5_20_Name", new KeywordLookupInput(5, 20) { Predicate = "P>1", Sorting = "Name" }.ToString());
    }

    [Fact]
    public async Task AppHelper_makes_ids_codes_and_text()
    {
        var helper = Get<AppHelper>();

        // With the lock free, the id is 18 digits.
        Assert.Matches("^[0-9]{18}$", await helper.CreateUniqueIdAsync());
        // Holding the "MyUniqueId" lock here makes CreateUniqueIdAsync give its other form: the
        // current year followed by 22 digits.
        await using (await Get<IAbpDistributedLock>().TryAcquireAsync("MyUniqueId"))
        {
            Assert.Matches($"^{DateTime.UtcNow.Year}[0-9]{{22}}$", await helper.CreateUniqueIdAsync());
        }

        var code = await helper.CreateIdCodeAsync();
        Assert.Matches("^[0-9]{17}[0-9X]$", code);
        // Each digit is weighted by 2^(17-i) mod 11, giving 7 for the first digit (131072 mod 11),
        // and the sum mod 11 picks the check character from "10X98765432". This is the ISO 7064
        // MOD 11-2 check digit used by 18-character Chinese ID numbers.
        var sum = code.Take(17).Select((c, i) => (c - '0') * ((1 << (17 - i)) % 11)).Sum();
        Assert.Equal("10X98765432"[sum % 11], code[17]);

        // Angle brackets are HTML-encoded, and each of \r\n, \n and \r becomes one replacement.
        Assert.Equal("a&lt;b&gt;<br/>c<br/>d<br/>e", helper.ReplaceEnvironmentNewline("a<b>\r\nc\nd\re", "<br/>"));
        // GetValue returns the name of the method that called it.
        Assert.Equal(nameof(AppHelper_makes_ids_codes_and_text), helper.GetValue());
        var text = helper.BaseStringLocalizer()["Hello"];
        Assert.Equal("Hello", text.Value);
    }

    [Fact]
    public async Task UniqueIdHelper_gives_distinct_rising_ids_with_the_worker_id()
    {
        var helper = Get<IUniqueIdHelper>();
        var ids = new List<long>();
        for (var i = 0; i < 5000; i++)
        {
            ids.Add(long.Parse(await helper.CreateUniqueIdAsync()));
        }

        Assert.Equal(ids.OrderBy(x => x), ids);
        Assert.Equal(ids.Count, ids.Distinct().Count());
        // Every id carries worker id 37 in bits 12 to 21, as configured for the test app.
        // Ascending, distinct ids show that the 12 bits below keep them apart.
        Assert.All(ids, id => Assert.Equal(37, (id >> 12) & 1023));
        foreach (var workerId in new[] { -1, 1024 })
        {
            // The worker id must fit those 10 bits, so -1 and 1024 are rejected in the
            // constructor.
            Assert.Throws<ArgumentOutOfRangeException>(() => new UniqueIdHelper(Get<IAbpDistributedLock>(), Options.Create(new UniqueIdOptions { WorkerId = workerId })));
        }
    }

    [Fact]
    public void FakeHelper_gives_values_of_their_shapes_or_nothing_when_empty()
    {
        var fake = Get<IFakeHelper>();

        Assert.Matches(@"^168\d{4}1985@139\.com$", fake.Email());
        Assert.Matches(@"^185\d{8}$", fake.PhoneNumber());
        Assert.Matches(@"^\w{10}@\d{4}$", fake.Password());
        Assert.InRange(fake.Number().Value, 101, 8001);
        Assert.InRange(fake.Number(1, 2).Value, 1, 2);
        Assert.InRange(fake.DateRecent().Value, DateTime.Now.AddDays(-2), DateTime.Now);
        Assert.All(new[] { fake.UserName(), fake.FullName(), fake.WordEN(), fake.WordCN() }, s => Assert.False(string.IsNullOrWhiteSpace(s)));

        // With IsEmpty set, every string method returns "" and the nullable ones return null.
        var empty = new FakeHelper(Options.Create(new FakeHelperOptions { IsEmpty = true }));
        Assert.All(new[] { empty.UserName(), empty.Email(), empty.Password(), empty.FullName(), empty.PhoneNumber(), empty.WordEN(), empty.WordCN() }, s => Assert.Equal("", s));
        Assert.Null(empty.DateRecent());
        Assert.Null(empty.Number());
    }
}
