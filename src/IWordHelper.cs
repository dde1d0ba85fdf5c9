namespace Oblalix.Web.Common;

/// <summary>
/// Word文档生成的帮助
/// </summary>
public interface IWordHelper
{
    /// <summary>
    /// Generates Word documents in a batch for any item type; the name keeps its lowercase
    /// spelling.
    /// </summary>
    Task Batchgenerate<T>(IEnumerable<T> items);
}
