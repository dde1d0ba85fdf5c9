using Microsoft.EntityFrameworkCore;

public static class EfCoreUpdateSetExtensions
{
    public static dynamic SetConcurrencyStamp<TEntity>(dynamic setters)
        where TEntity : class
    {
        // Casts are required because lambdas cannot bind to a dynamic call without a delegate
        // type; "N" gives 32 hex digits, no hyphens.
        return setters.SetProperty(
            (Func<TEntity, string>)(x => EF.Property<string>(x, "ConcurrencyStamp")),
            (Func<TEntity, string>)(_ => Guid.NewGuid().ToString("N")));
    }
}
