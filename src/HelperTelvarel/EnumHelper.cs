/*
 * Maps enum values to descriptions through a process-wide cache. The first request for an enum
 * type and fallback flag builds a value-to-text dictionary by reflection, and later requests reuse
 * it. Every GetDescription overload ends in the int overload, which reads that dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Common.HelperTelvarel
{
    public static class EnumHelper
    {
        /// <summary>
        /// One cache entry per enum type and fallbackToName setting.
        /// </summary>
        public static readonly ConcurrentDictionary<(Type, bool), Dictionary<int, string>> DescriptionKVDict = new ConcurrentDictionary<(Type, bool), Dictionary<int, string>>();

        /// <summary>
        /// 枚举值和描述组成的键值对集合
        /// </summary>
        /// <typeparam name="TValue">枚举类型</typeparam>
        /// <param name="fallbackToName">当没注解描述的时候，Key是EnumName，Value是否回退用枚举值 ？</param>
        /// <returns></returns>
        public static Dictionary<int, string> GetDescriptionDictionary<TValue>(bool fallbackToName = true) where TValue : Enum
        {
            return GetOrInitDescriptionKV<TValue>(fallbackToName);
        }

        /// <summary>
        /// 检索枚举的Description属性值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription<TValue>(TValue value, bool fallbackToName = true)where TValue : Enum
        {
            // For an int-backed enum, GetHashCode returns the numeric value itself, which is the
            // key the cache uses.
            return GetDescription<TValue>(value.GetHashCode(), fallbackToName);
        }
        /// <summary>
        /// 检索枚举的Description属性值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="fallbackToName">没有Description时返回枚举名而不是null</param>
        /// <returns></returns>
        public static string GetDescription<TValue>(int? value, bool fallbackToName = true)where TValue : Enum
        {
            // A null value returns null without building or reading the cache.
            if(value==null)
            {
                return null;
            }

            return GetDescription<TValue>(value.Value, fallbackToName);
        }

        /// <summary>
        /// 检索枚举的Description属性值
        /// </summary>
        /// <param name="value"></param>
        /// <param name="fallbackToName">没有Description时返回枚举名而不是null</param>
        /// <returns></returns>
        public static string GetDescription<TValue>(int value,bool fallbackToName=true)where  TValue : Enum
        {
            // Values with no member return null. When fallbackToName is false, members without a
            // description also return null.
            if (!GetOrInitDescriptionKV<TValue>(fallbackToName).TryGetValue(value, out string description))
            {
                return null;
            }

            return description;
        }

        private static Dictionary<int, string> GetOrInitDescriptionKV<TValue>(bool fallbackToName) where TValue : Enum
        {
            // The cache is keyed by type and flag, so each enum can hold two dictionaries. Under
            // contention the factory may run more than once, but only one result is kept.
            return DescriptionKVDict.GetOrAdd((typeof(TValue), fallbackToName), (key) =>
              {
                  var type = key.Item1;
                  var dict = new Dictionary<int, string>();
                  var fieldInfos = type.GetFields().Where(x => x.FieldType.IsEnum).ToArray();
                  foreach (var field in fieldInfos)
                  {
                      var fieldDescription = field.GetCustomAttribute<System.ComponentModel.DescriptionAttribute>(false);
                      string desc;
                      // Blank descriptions count as missing. Example: Open = 1 with
                      // Description("Open") and Closed = 2 without one give {1:"Open",
                      // 2:"Closed"}, or {1:"Open", 2:null} when fallbackToName is false.
                      if (!string.IsNullOrWhiteSpace(fieldDescription?.Description))
                      {
                          desc = fieldDescription.Description;
                      }
                      else
                      {
                          desc = fallbackToName ? field.Name : null;
                      }
                      // Members sharing a value make Add throw. The exception leaves GetOrAdd, and
                      // nothing is cached for that key.
                      dict.Add((int)Enum.Parse(type, field.Name), desc);
                  }
                  return dict;
              });
        }
    }
}
