using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Common;

/// <summary>
/// 浏览量改变的分布式总线
/// </summary>
public class ViewedNumberChangedEto
{
    /// <summary>
    /// 浏览量
    /// </summary>
    [DisplayName("浏览量")]
    [Display(Name = "浏览量")]
    public int? ViewedNumber { get; set; }
}
