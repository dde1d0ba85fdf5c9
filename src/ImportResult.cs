/*
 * Defines two serializable result shapes, one for imports and one for exports. Each pairs a
 * success flag with a result file as bytes and a message text.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Common
{
    /// <summary>
    /// IsSuccessful is a plain bool, so it starts false whatever DefaultValue says, while FileByte
    /// and ResultsTips stay null until a caller sets them.
    /// </summary>
    [Serializable]
    public class ImportResult
    {
        /// <summary>
        /// 导入是否成功
        /// </summary>
        [Display(Name = "导入是否成功")]
        [DefaultValue(null)]
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// 数据流
        /// </summary>
        [Display(Name = "错误结果文件流")]
        [DefaultValue(null)]
        public byte[] FileByte { get; set; } = default!;

        /// <summary>
        /// 导入结果提示
        /// </summary>
        [Display(Name = "导入结果提示")]
        public string ResultsTips { get; set; } = default!;
    }

    /// <summary>
    /// Has the same three members as ImportResult, and only the display names differ, so either can
    /// be filled the same way.
    /// </summary>
    [Serializable]
    public class ExportResult
    {
        /// <summary>
        /// 导出是否成功
        /// </summary>
        [Display(Name = "导出是否成功")]
        [DefaultValue(null)]
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// 数据流
        /// </summary>
        [Display(Name = "导出结果文件流")]
        [DefaultValue(null)]
        public byte[] FileByte { get; set; } = default!;

        /// <summary>
        /// 导出结果提示
        /// </summary>
        [Display(Name = "导出结果提示")]
        public string ResultsTips { get; set; } = default!;
    }
}
