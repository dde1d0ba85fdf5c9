using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Common;

/// <summary>
/// 一个包含了统一状态的对象结果
/// </summary>
[Serializable]
public class OptionalResult<T> 
{
    /// <summary>
    /// 结果
    /// </summary>
    [Display(Name = "记录结果")]
    [DefaultValue(null)]
    public T Result { get; set; }


    /// <summary>
    /// 是否有记录结果
    /// </summary>
    [Obsolete]
    [Display(Name = "是否有记录结果")]
    [DefaultValue(true)]
    public bool IsThereResult { get => HasResult; }

    /// <summary>
    /// 是否有记录结果
    /// </summary>
    [Display(Name = "是否有记录结果")]
    [DefaultValue(true)]
    public bool HasResult { get; set; } = true;

    /// <summary>
    /// 构造函数
    /// </summary>
    public OptionalResult()
    {

    }
}
