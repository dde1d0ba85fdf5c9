using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Common;
/// <summary>
/// 选项DTO，用于绑定下拉框等选项类型的控件
/// </summary>
public class OptionDto
{
    /// <summary>
    /// 选项名，用于显示
    /// </summary>
    [DisplayName("选项名")]
    [Display(Name = "选项名")]
    [DefaultValue(null)]
    public string Name { get; set; }

    /// <summary>
    /// 选项值，用于绑定
    /// </summary>
    [DisplayName("选项值")]
    [Display(Name = "选项值")]
    [DefaultValue(null)]
    public object Value { get; set; }

    /// <summary>
    /// 选项值，用于绑定
    /// Value是object类型，初始化都Guid，然后SetText，然后SetValue时会丢失GUID类型
    /// 但是BizType接受Guid类型，不兼容object的传入
    /// 所以暂时保留。。。
    /// </summary>
    [DisplayName("选项值")]
    [Display(Name = "选项值")]
    [DefaultValue(null)]
    public Guid? GuidValue { get; set; }
}
