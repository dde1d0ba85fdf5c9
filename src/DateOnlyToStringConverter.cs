/*
 * Entity Framework Core value converter that stores a nullable DateOnly as yyyy-MM-dd text.
 */
using System;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
namespace Oblalix.Web.Common
{
    // 自定义 DateOnly 到 string 的转换器
    public class DateOnlyToStringConverter : ValueConverter<DateOnly?, string>
    {
        /// <summary>
        /// Null or empty text reads back as null.
        /// </summary>
        public DateOnlyToStringConverter() : base(
            v => v.HasValue ? v.Value.ToString("yyyy-MM-dd") : null,
            v => string.IsNullOrEmpty(v) ? null : DateOnly.Parse(v))
        { }
    }
}
