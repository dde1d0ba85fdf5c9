/*
 * Base query-result DTO with an Id. GetObjectKey returns the Id as text, or an empty string when
 * the Id is null.
 */
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;
namespace Oblalix.Web.Common;

/// <summary>
/// 查询结果Dto
/// </summary>
public abstract class QueryResultDto<TPrimaryKey> : IEntityDto<TPrimaryKey>, IEntityDto
{
    /// <summary>
    /// 记录id
    /// </summary>
    [Display(Name = "记录id")]
    public TPrimaryKey Id { get; set; }
    public virtual string GetObjectKey() => Id?.ToString() ?? string.Empty;
}
