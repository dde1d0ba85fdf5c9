/*
 * Copies property values between objects by reflection, without any mapper configuration.
 * CopyPropertiesTo walks the readable public instance properties of the generic type TSource, not
 * the runtime type. It matches them to writable destination properties by name, ignoring case. A
 * value is assigned directly when the types are compatible, after unwrapping Nullable, or else
 * through Convert.ChangeType. A failed conversion leaves that destination property unchanged.
 * ToMapped creates a new TDestination with its parameterless constructor and fills it through
 * CopyPropertiesTo.
 */
using System.Reflection;

namespace Oblalix.Web.Common;

/// <summary>
/// 对象属性映射扩展方法
/// </summary>
public static class MappingExtensions
{
    /// <summary>
    /// 将当前对象的属性复制到目标对象，仅复制名称和类型都能匹配的属性
    /// </summary>
    public static void CopyPropertiesTo<TSource, TDestination>(
        this TSource source,
        TDestination destination,
        IEnumerable<string> ignoreProperties = null)
        where TDestination : class
    {
        if (source == null || destination == null) return;

        // Ignored names match case-insensitively. A null list skips nothing.
        var ignoreSet = new HashSet<string>(ignoreProperties ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);

        var sourceProperties = typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                              .Where(p => p.CanRead);

        // ToDictionary throws ArgumentException if two writable properties differ only in case,
        // such as Name and name.
        var destinationProperties = typeof(TDestination).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                                        .Where(p => p.CanWrite)
                                                        .ToDictionary(p => p.Name, StringComparer.OrdinalIgnoreCase);

        foreach (var sourceProp in sourceProperties)
        {
            if (ignoreSet.Contains(sourceProp.Name)) continue;
            if (!destinationProperties.TryGetValue(sourceProp.Name, out var destProp)) continue;

            var sourceValue = sourceProp.GetValue(source);
            var sourceType = sourceProp.PropertyType;
            var destType = destProp.PropertyType;

            // 类型是否可直接赋值
            if (destType.IsAssignableFrom(sourceType))
            {
                destProp.SetValue(destination, sourceValue);
            }
            else
            {
                // 考虑可空类型和类型转换
                var underlyingSource = Nullable.GetUnderlyingType(sourceType) ?? sourceType;
                var underlyingDest = Nullable.GetUnderlyingType(destType) ?? destType;

                if (underlyingDest.IsAssignableFrom(underlyingSource))
                {
                    // Example: a source int? holding 5 is written to an int destination as 5.
                    destProp.SetValue(destination, sourceValue);
                }
                else if (sourceValue != null)
                {
                    try
                    {
                        // Example: a string "42" becomes 42 for an int destination. A value of
                        // "abc" throws FormatException, which is swallowed below. A null source
                        // value with incompatible types sets nothing.
                        var converted = Convert.ChangeType(sourceValue, underlyingDest);
                        destProp.SetValue(destination, converted);
                    }
                    catch
                    {
                        // 转换失败时跳过
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// 把对象里面的属性直接映射到目标
    /// 基本上是把这个对象的属性Clone到另一个对象里
    /// </summary>
    public static TDestination ToMapped<TSource, TDestination>(
        this TSource source,
        IEnumerable<string> ignoreProperties = null)
        where TDestination : class, new()
    {
        // A null source returns null without constructing a destination.
        if (source == null) return null;
        var destination = new TDestination();
        source.CopyPropertiesTo(destination, ignoreProperties);
        
        return destination;
    }
}
