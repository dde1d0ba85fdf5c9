/*
 * Paged and sorted query input that carries keyword, predicate and AND-filter criteria. The
 * defaults are skip 0 and page size 10. ToString turns some of these values into a cache-key
 * string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Volo.Abp.Application.Dtos;

namespace Oblalix.Web.Common;

/// <summary>
/// 查询输入，关键字查询用的关键字部分
/// </summary>
public class KeywordLookupInput : PagedAndSortedResultRequestDto,IKeywordLookupInput
{
    public KeywordLookupInput() : base()
    {
        SkipCount = 0;
        MaxResultCount = 10;
    }

    /// <summary>
    /// These values are stored as given. The Range(2, …) rule on MaxResultCount is enforced only
    /// when data annotations are validated.
    /// </summary>
    public KeywordLookupInput(int skipCount, int maxResultCount)
    {
        SkipCount = skipCount;
        MaxResultCount = maxResultCount;
    }

    /// <summary>
    /// and条件过滤器
    /// </summary>
    [DisplayName("And过滤器")]
    [DefaultValue(null)]
    public virtual Dictionary<string, object> AndFilter { get; set; }
    
    /// <summary>
    /// 关键字过滤器
    /// </summary>
    [DisplayName("关键字过滤器")]
    [DefaultValue(null)]
    public virtual string Filter { get; set; }

    /// <summary>
    /// 查询条件
    /// </summary>
    [DisplayName("查询条件")]
    [DefaultValue(null)]
    public virtual string Predicate { get; set; }

    /// <summary>
    /// 拼接排序条件
    /// </summary>
    [DisplayName("排序")]
    [DefaultValue(null)]
    public override string Sorting { get; set; }

    /// <summary>
    /// 跳过的条数
    /// </summary>
    [DisplayName("跳过数量")]
    [DefaultValue(0)]
    public override int SkipCount { get; set; }

    /// <summary>
    /// 返回的最大结果
    /// </summary>

    [DisplayName("单页结果数量")]
    [DefaultValue(10)]
    [Range(2, int.MaxValue)]
    public override int MaxResultCount { get; set; }

    /// <summary>
    /// 生成缓存键的辅助方法
    /// 不过只生成前5个属性，如果有需求的话，你可以重写这个方法
    /// </summary>
    public override string ToString()
    {
        // Null parts become empty. Example: Filter "abc", Predicate null, skip 0, max 10, Sorting
        // "Name" gives "__abc_0_10_Name". AndFilter is not included, so inputs that differ only in
        // AndFilter produce the same key.
        return "_" + Predicate + "_" + Filter + "_" + SkipCount + "_" + MaxResultCount + "_" + Sorting;
    }
}
