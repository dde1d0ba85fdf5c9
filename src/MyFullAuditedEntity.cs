using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Auditing;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Common;

/// <summary>
/// 带多租户的实体父类型（带审计）
/// </summary>
public abstract class MyFullAuditedEntity<TKey> : FullAuditedAggregateRoot<TKey>, IMultiTenant
{
    /// <summary>
    /// 是否已删除
    /// </summary>
    [Display(Name = "是否删除")]
    [Comment("是否删除")]
    [DefaultValue(null)]
    public override bool IsDeleted { get; set; }

    /// <summary>
    /// 删除人
    /// </summary>
    [Display(Name = "删除人id")]
    [Comment("删除人id")]
    [DefaultValue(null)]
    public override Guid? DeleterId { get; set; }

    /// <summary>
    /// 删除时间
    /// </summary>
    [Display(Name = "删除时间")]
    [Comment("删除时间")]
    [DefaultValue(null)]
    public override DateTime? DeletionTime { get; set; }

    /// <summary>
    /// 最后修改时间
    /// </summary>
    [Display(Name = "最后修改时间")]
    [Comment("最后修改时间")]
    [DefaultValue(null)]
    public override DateTime? LastModificationTime { get; set; }

    /// <summary>
    /// 最后修改人
    /// </summary>
    [Display(Name = "最后修改人id")]
    [Comment("最后修改人id")]
    [DefaultValue(null)]
    public override Guid? LastModifierId { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [Comment("创建时间")]
    [DefaultValue(null)]
    public override DateTime CreationTime { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    [Display(Name = "创建人id")]
    [Comment("创建人id")]
    [DefaultValue(null)]
    public override Guid? CreatorId { get; set; }

    /// <summary>
    /// 租户id
    /// </summary>
    [Display(Name = "租户id")]
    [Comment("租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 记录的id
    /// </summary>
    [Display(Name = "记录id")]
    [Comment("记录id")]
    [DefaultValue(null)]
    public override TKey Id { get; protected set; }

    /// <summary>
    /// 并发戳
    /// </summary>
    [Display(Name = "时间戳")]
    [Comment("时间戳")]
    [DisableAuditing]
    [DefaultValue(null)]
    public override string ConcurrencyStamp { get; set; } = string.Empty;

    /// <summary>
    /// 额外属性
    /// </summary>
    [Display(Name = "附加属性")]
    [Comment("附加属性")]
    [DefaultValue(null)]
    public override Volo.Abp.Data.ExtraPropertyDictionary ExtraProperties { get; protected set; } = new();

    /// <summary>
    /// 构造函数
    /// </summary>
    protected MyFullAuditedEntity()
    {
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    protected MyFullAuditedEntity(TKey id) : base(id)
    {
    }
}
