namespace Oblalix.Web.Common;

/// <summary>
/// 唯一Id的帮助
/// </summary>
public interface IUniqueIdHelper
{
    /// <summary>
    /// 创建唯一编号
    /// </summary>
    /// <returns></returns>
    Task<string> CreateUniqueIdAsync();
}
