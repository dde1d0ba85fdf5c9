/*
 * Holds an uploaded Excel file as a key string plus its raw bytes. Both properties start as null
 * with the nullable warning suppressed.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Common
{
    public class ExcelImportDto
    {
        [DisplayName("文件key")]
        [Display(Name = "文件key")]
        [DefaultValue(null)]
        public string Key { get; set; } = default!;

        [DisplayName("文件数据流")]
        [Display(Name = "文件数据流")]
        [DefaultValue(null)]
        public byte[] Byte { get; set; } = default!;
    }
}
