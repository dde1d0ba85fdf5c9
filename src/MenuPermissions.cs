/*
 * Shared menu permission keys as string constants plus an undefined fallback; referencing
 * assemblies embed const values at compile time.
 */
namespace Oblalix.Web.Common;

/// <summary>
/// 默认公共菜单清单
/// </summary>
public static class MenuPermissions
{
    /// <summary>
    /// 未定义
    /// </summary>
    public const string MenuUndefined = "Undefined";


    #region 在这里公共菜单列表定义,
    public const string Menu632334580897651154 = "632334580897651154";
    public const string Menu632334580897648363 = "632334580897648363";

    #endregion
}
