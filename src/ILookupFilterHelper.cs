namespace Oblalix.Web.Common;

/// <summary>
/// Builds a predicate string from the AndFilter-style dictionary held by IKeywordLookupInput.
/// </summary>
public interface ILookupFilterHelper
{
    /// <summary>
    /// 转化成Predicate 字符
    /// </summary>
    /// <param name="keyValuePair">条件的字典</param>
    Task<string> AndFilterToPredicate(Dictionary<string, object> keyValuePair);
}
