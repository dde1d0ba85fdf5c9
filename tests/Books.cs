/*
 * Gives the tests a book entity with a read DTO and a create DTO, and an AutoMapper profile
 * linking them both ways where the services need it. It also gives two application services built
 * on the shared CRUD bases over the book repository. The other test files resolve these services
 * from the test app and drive every CRUD, Excel and transaction check through them.
 */
using AutoMapper;
using Volo.Abp.Domain.Repositories;

namespace Oblalix.Web.Common.Tests;

// The caller's side of the CRUD bases: an entity, its DTOs, their mapping and the derived services.
public class Book : MyFullAuditedEntity<Guid>
{
    public Book()
    {
    }

    /// <summary>
    /// Lets tests seed books with ids they choose and then look them up by those ids.
    /// </summary>
    public Book(Guid id) : base(id)
    {
    }

    public string Name { get; set; }
    public decimal Price { get; set; }
    public string UniqueId { get; set; }
}

public class BookDto : MyFullAuditedDto<Guid>, IStandardDto
{
    public string Name { get; set; }
    public decimal Price { get; set; }
    public string UniqueId { get; set; }
}

public class CreateBookDto : ICanSetIdDto, IStandardDto
{
    public Guid? Id { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public string UniqueId { get; set; }
}

public class BookProfile : Profile
{
    public BookProfile()
    {
        CreateMap<Book, BookDto>().ReverseMap();
        CreateMap<BookDto, CreateBookDto>();
        CreateMap<CreateBookDto, Book>();
    }
}

public class BookAppService(IRepository<Book, Guid> repository)
    : OneAppService<Book, BookDto, Guid, KeywordLookupInput, CreateBookDto>(repository)
{
    /// <summary>
    /// Puts TryTransactionAsync behind a public method, so tests can capture the unit of work it
    /// begins and see how it ends.
    /// </summary>
    public Task RunInTransactionAsync(Func<Task> action) => TryTransactionAsync(action);
}

public class BookPureAppService(IRepository<Book, Guid> repository) : PureAppService<Book, BookDto, Guid>(repository);
