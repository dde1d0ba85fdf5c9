using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Common;

/// <summary>
/// 全审计dto
/// </summary>
public abstract class MyFullAuditedDto<TPrimaryKey> : ExtensibleFullAuditedEntityDto<TPrimaryKey>, IMultiTenant, IHasConcurrencyStamp
{
    /// <summary>
    /// 租户id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 并发戳
    /// </summary>
    [Display(Name = "时间戳")]
    [DefaultValue(null)]
    public string ConcurrencyStamp { get; set; }
}
