using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Domain.Entities;

namespace Oblalix.Web.Common;

/// <summary>
/// 多租户纯实体类Dto
/// </summary>
public abstract class MyPureDto<TPrimaryKey> : PureDto<TPrimaryKey>, IHasConcurrencyStamp
{
    /// <summary>
    /// 并发戳
    /// </summary>
    [Display(Name = "时间戳")]
    [DefaultValue(null)]
    public string ConcurrencyStamp { get; set; }
    
    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    public DateTime CreationTime { get; set; }
}
