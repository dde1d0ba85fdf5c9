/*
 * Runs a console demo. It starts an ABP application built from ExampleModule and resolves
 * BookAppService. It creates one book per name:price argument, then looks up books by the first
 * argument through an AndFilter on Name. It prints the matches and writes the same lookup to
 * books.xlsx in the temp folder.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Oblalix.Web.Common;
using Volo.Abp;
using Volo.Abp.Application;
using Volo.Abp.AutoMapper;
using Volo.Abp.Domain.Repositories;
using Volo.Abp.Modularity;

// At least a search name and one book are needed; otherwise usage is printed and the exit code is
// 1.
if (args.Length < 2)
{
    Console.WriteLine("Usage: dotnet run --project example -- <name to find> <name:price>...");
    Console.WriteLine("Example: dotnet run --project example -- Dune \"Dune:12.5\" \"Emma:8\"");
    return 1;
}

using var app = await AbpApplicationFactory.CreateAsync<ExampleModule>();
await app.InitializeAsync();
var service = app.ServiceProvider.GetRequiredService<BookAppService>();

// Each book argument must contain a colon: "Emma:8" splits into Emma and 8. The invariant culture
// makes "12.5" parse as twelve and a half on any locale.
var created = await service.CreateManyItemAsync(args.Skip(1).Select(arg => arg.Split(':')).Select(parts =>
    new BookDto { Name = parts[0], Price = decimal.Parse(parts[1], CultureInfo.InvariantCulture) }));
Console.WriteLine($"Created {created} books.");

// One input object serves both the listing and the Excel download, so both apply the same filter.
var input = new KeywordLookupInput { AndFilter = new Dictionary<string, object> { ["Name"] = args[0] } };
var found = await service.GetListAsync(input);
Console.WriteLine($"Books named like \"{args[0]}\": {found.TotalCount}");
foreach (var book in found.Items)
{
    Console.WriteLine($"  {book.Name} {book.Price.ToString(CultureInfo.InvariantCulture)}");
}

var path = Path.Combine(Path.GetTempPath(), "books.xlsx");
await File.WriteAllBytesAsync(path, await service.DownloadExcelAsync(input, "books.xlsx"));
Console.WriteLine($"Excel file: {path}");
return 0;

[DependsOn(typeof(CommonModule), typeof(AbpDddApplicationModule))]
public class ExampleModule : AbpModule
{
    /// <summary>
    /// AddMaps scans this assembly, which is how BookProfile reaches AutoMapper.
    /// </summary>
    public override void ConfigureServices(ServiceConfigurationContext context)
        => Configure<AbpAutoMapperOptions>(options => options.AddMaps<ExampleModule>());
}

public class Book : MyFullAuditedEntity<Guid>
{
    public string Name { get; set; }
    public decimal Price { get; set; }
}

public class BookDto : MyFullAuditedDto<Guid>
{
    public string Name { get; set; }
    public decimal Price { get; set; }
}

public class BookProfile : Profile
{
    /// <summary>
    /// ReverseMap also adds the BookDto to Book direction, which creating books from BookDto needs.
    /// </summary>
    public BookProfile() => CreateMap<Book, BookDto>().ReverseMap();
}

public class BookAppService(IRepository<Book, Guid> repository)
    : OneAppService<Book, BookDto, Guid, KeywordLookupInput, BookDto>(repository);
