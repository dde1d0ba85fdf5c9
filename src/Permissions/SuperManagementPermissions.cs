/*
 * Permission names built by concatenation so each child extends its parent's name, e.g.
 * SuperManagement.DevelopmentManagements.ImitateData.
 */
namespace Oblalix.Web.Common.Permissions;

public class SuperManagementPermissions
{
    public const string GroupName = "SuperManagement";

    public static class DevelopmentManagements
    {
        public const string Default = GroupName + ".DevelopmentManagements"; // 开发者管理
        public const string ImitateData = Default + ".ImitateData"; // 模拟数据
        public const string MenuBuild = Default + ".MenuBuild"; // 菜单结构生成
        public const string Datapush = Default + ".Datapush"; // 数据推送
    }
    public static class SelfserviceManagements // 自助服务
    {
        /// <summary>
        /// Parent permission for New and Edit, which become
        /// SuperManagement.SelfserviceManagements.New and
        /// SuperManagement.SelfserviceManagements.Edit.
        /// </summary>
        public const string Default = GroupName + ".SelfserviceManagements";
        public const string New = Default + ".New";
        public const string Edit = Default + ".Edit";
    }
}
