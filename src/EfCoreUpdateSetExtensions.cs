using Microsoft.EntityFrameworkCore;

public static class EfCoreUpdateSetExtensions
{
    public static dynamic SetConcurrencyStamp<TEntity>(dynamic setters)
        where TEntity : class
    {
        // The property is cast to an expression because a lambda cannot bind to a dynamic call
        // without one; the new stamp goes as a value. "N" gives 32 hex digits, no hyphens.
        return setters.SetProperty(
            (System.Linq.Expressions.Expression<Func<TEntity, string>>)(x => EF.Property<string>(x, "ConcurrencyStamp")),
            Guid.NewGuid().ToString("N"));
    }
}
