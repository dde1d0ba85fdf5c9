/*
 * Base DTO with a key and a nullable tenant id that takes part in data-annotation validation.
 * Validate reports no errors by default. Derived types override it to add their own checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Common;

/// <summary>
/// 多租户dto
/// </summary>
public abstract class PureDto<TPrimaryKey> : EntityDto<TPrimaryKey>, IMultiTenant , IValidatableObject
{
    /// <summary>
    /// 租户id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }

    public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        return new List<ValidationResult>();
    }
}
