/*
 * Extension methods for AutoMapper mapping expressions that mark destination members as ignored,
 * so a map leaves those members untouched. Each method returns the same expression it received, so
 * calls can be chained inside a CreateMap setup. The single-property helpers look up the
 * destination type by reflection and call ForMember only when a public property of that name
 * exists. IgnoreIdAndTenantId applies two of those helpers in turn.
 */
using AutoMapper;

namespace Oblalix.Web.Common;

/// <summary>
/// automapper的扩展方法
/// </summary>
public static class AutoMapperExtensions
{
    /// <summary>
    /// 忽略除了自己的属性
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreAllPropertiesDestinationWithout<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
    {
        // Destination members with no same-named source member are the ones ignored.
        var sourceProperties = typeof(TSource).GetProperties().Select(p => p.Name);
        // Names are compared with Except's default case-sensitive equality. Example: source {Name,
        // Age} and destination {Id, Name, Remark} ignores Id and Remark.
        foreach (var property in typeof(TDestination).GetProperties().Select(p => p.Name).Except(sourceProperties))
        {
            expression.ForMember(property, opt => opt.Ignore());
        }

        return expression;
    }

    /// <summary>
    /// 忽略并发戳
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreConcurrencyStamp<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
    {
        // The null check means a destination without this property gets no ForMember call, which
        // AutoMapper would reject for an unknown member name.
        return typeof(TDestination).GetProperty("ConcurrencyStamp") == null ? expression : expression.ForMember("ConcurrencyStamp", opt => opt.Ignore());
    }

    /// <summary>
    /// 忽略Id
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreId<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
    {
        return typeof(TDestination).GetProperty("Id") == null ? expression : expression.ForMember("Id", opt => opt.Ignore());
    }

    /// <summary>
    /// 忽略租户id
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreTenantId<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
    {
        return typeof(TDestination).GetProperty("TenantId") == null ? expression : expression.ForMember("TenantId", opt => opt.Ignore());
    }

    /// <summary>
    /// 忽略主键和租户id
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreIdAndTenantId<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expression)
    {
        // The return values are dropped because each helper configures this same expression
        // object.
        expression.IgnoreId();
        expression.IgnoreTenantId();

        return expression;
    }
}
