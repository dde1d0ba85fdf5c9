/*
 * Reflection helpers that turn enum members into display text from DescriptionAttribute, falling
 * back to the member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Common.HelperTelvarel
{
    public static class CommonHelper
    {
        /// <summary>
        /// 获取枚举的描述名称
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetEnumDescriptionName<T>(int value)
        {
            Type type = typeof(T);
            // GetName yields null for a value with no member, and that null is returned.
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                foreach (MemberInfo item in type.GetMember(name))
                {
                    foreach (Attribute attribute in Attribute.GetCustomAttributes(item))
                    {
                        // Exact type match, so subclasses of DescriptionAttribute are skipped; the
                        // first matching attribute wins, even if its text is empty.
                        if (attribute.GetType() == typeof(DescriptionAttribute))
                        {
                            return ((DescriptionAttribute)attribute).Description;
                        }
                    }
                }
            }
            return name;
        }
        /// <summary>
        /// 获取枚举转换的数组
        /// </summary>
        /// <returns></returns>
        public static string[] GetNamesArr<T>()
        {
            return Enum.GetNames(typeof(T));
        }
        /// <summary>
        /// 枚举泛型扩展方法，用于获取该枚举的值和描述备注的字典集合
        /// </summary>
        /// <returns>枚举值:描述备注</returns>
        public static Dictionary<int, string> GetDescDict<TEnum>() where TEnum : Enum
        {
            var type = typeof(TEnum);
            Dictionary<int, string> dic = new Dictionary<int, string>();
            // The IsEnum filter drops the non-enum value__ backing field, leaving only the
            // declared members.
            var listFieldInfo = type.GetFields().Where(x => x.FieldType.IsEnum).ToArray();
            foreach (var item in listFieldInfo)
            {
                var desc = item.GetCustomAttribute<DescriptionAttribute>(false);
                // Unlike GetEnumDescriptionName, a blank description falls back to the member
                // name.
                var val = string.IsNullOrWhiteSpace(desc?.Description) ? item.Name : desc.Description;
                // Two members with the same value make Add throw on the duplicate key.
                dic.Add((int)Enum.Parse(type, item.Name), val);
            }
            return dic;
        }

    }
}
