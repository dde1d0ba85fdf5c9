/*
 * Static reflection helpers that turn enum members into display text, using DescriptionAttribute
 * text when present and the member name otherwise. Results are memoized in process-wide concurrent
 * dictionaries: one keyed by enum value for single descriptions, and one per dictionary shape
 * keyed by enum type. Reflection therefore runs once per key. Under contention GetOrAdd may run a
 * factory twice, but the factories are deterministic.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Common;

public static class EnumHelper
{
    private static readonly ConcurrentDictionary<Enum, string> _descriptionCache = new();
    private static readonly ConcurrentDictionary<Type, Dictionary<string, string>> _enumCache = new();
    private static readonly ConcurrentDictionary<Type, Dictionary<int,string>> _intEnumCache = new();
    private static readonly ConcurrentDictionary<Type, Dictionary<string, object>> _elegantEnumCache = new();

    public static string GetDescription(Enum source)
    {
        if (source == null)
            throw new ArgumentNullException(nameof(source));

        return _descriptionCache.GetOrAdd(source, enumValue =>
        {
            // GetField finds a member only when ToString() yields a single member name. A combined
            // flags value such as "A, B", or an undefined value such as "5", gets null here and
            // falls back to that text.
            var field = enumValue.GetType().GetField(enumValue.ToString());
            if (field != null)
            {
                var attribute = field.GetCustomAttribute<DescriptionAttribute>();
                return attribute?.Description ?? enumValue.ToString();
            }

            return enumValue.ToString();
        });
    }

    public static string GetDescription(Type enumType, string value)
    {
        return GetDescription(GetEnum(enumType, value));
    }

    /// <summary>
    /// Enum.Parse accepts a member name or a numeric string, and a numeric string parses even if no
    /// member has that value. An unknown name throws.
    /// </summary>
    public static Enum GetEnum(Type enumType, string value)
    {
        return (Enum)Enum.Parse(enumType, value);
    }

    /// <summary>
    /// Keys are member names and values are descriptions. The cached dictionary instance itself is
    /// handed to every caller.
    /// </summary>
    public static Dictionary<string, string> ToDictionary<T>() where T : Enum
    {
        Type type = typeof(T);
        // 使用缓存获取枚举转换后的字典
        return _enumCache.GetOrAdd(type, (key) =>
        {
            var result =
                new Dictionary<string, string>();

            // 获取枚举类型的所有字段
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (FieldInfo field in fields)
            {
                // 获取枚举成员的描述
                DescriptionAttribute attribute =
                    field.GetCustomAttribute<DescriptionAttribute>();

                // 如果没有描述特性，则使用枚举成员名称作为描述
                string description = attribute?.Description ?? field.Name;

                // 将枚举成员名称和描述添加到字典中
                result.Add(field.Name, description);
            }

            return result;
        });
    }

    /// <summary>
    /// Keys are numeric member values. The unboxing cast to int requires an int underlying type,
    /// and two members sharing a value make Add throw.
    /// </summary>
    public static Dictionary<int, string> ToIntDictionary<T>() where T : Enum
    {
        Type type = typeof(T);
        // 使用缓存获取枚举转换后的字典
        return _intEnumCache.GetOrAdd(type, (key) =>
        {
            var result =
                new Dictionary<int, string>();

            // 获取枚举类型的所有字段
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (FieldInfo field in fields)
            {
                var value = (int)field.GetValue(null);
                // 获取枚举成员的描述
                DescriptionAttribute attribute =
                    field.GetCustomAttribute<DescriptionAttribute>();

                // 如果没有描述特性，则使用枚举成员名称作为描述
                string description = attribute?.Description ?? field.Name;

                // 将枚举成员名称和描述添加到字典中
                result.Add(value, description);
            }

            return result;
        });
    }

    public static Dictionary<string, T> ToElegantDictionary<T>() where T : Enum
    {
        var type = typeof(T);
        // Keys are descriptions, so two members with the same description make Add throw. The
        // cache holds boxed values, and each call copies them into a new Dictionary<string, T>.
        return _elegantEnumCache.GetOrAdd(type, (key) =>
        {
            var result
                = new Dictionary<string, object>();

            // 获取枚举类型的所有字段
            FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.Static);

            foreach (FieldInfo field in fields)
            {
                // 获取枚举成员的描述
                DescriptionAttribute attribute =
                    field.GetCustomAttribute<DescriptionAttribute>();

                // 如果没有描述特性，则使用枚举成员名称作为描述
                string description = attribute?.Description ?? field.Name;
                var value = field.GetValue(null);
                // 将枚举成员名称和描述添加到字典中
                result.Add(description, value);
            }

            return result;
        }).ToDictionary(kvp => kvp.Key, kvp => (T)kvp.Value);
    }
}
