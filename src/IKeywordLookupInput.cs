namespace Oblalix.Web.Common;

/// <summary>
/// 关键字的表达式
/// </summary>
public interface IKeywordLookupInput
{
    /// <summary>
    /// 表达式字典
    /// </summary>
    Dictionary<string, object> AndFilter { get; set; }
    /// <summary>
    /// Filter and Predicate are plain strings, while AndFilter holds keyword conditions keyed by
    /// name.
    /// </summary>
    string Filter { get; set; }
    string Predicate { get; set; }
}
