/*
 * String keys for application-information and table-style settings, one static class per group
 * with a shared dotted prefix. AppInformationSettingProvider and GridStyleSettingProvider register
 * defaults under some of these keys.
 */
namespace Oblalix.Web.Common
{
    public static class AppInformationSettingNames
    {
        public const string AppTitle = "App.AppInformation.AppTitle";
        public const string HomeTitle = "App.AppInformation.HomeTitle";
        public const string AuxiliaryTitle = "App.AppInformation.AuxiliaryTitle";
        public const string HomeDescription = "App.AppInformation.HomeDescription";
        public const string BaiduVerification = "App.AppInformation.BaiduVerification";
        public const string SoVerification = "App.AppInformation.SoVerification";
        public const string AppMenu = "App.AppInformation.AppMenu";
    }
    /// <summary>
    /// GridStyleSettingProvider gives all three keys here defaults that are visible to clients.
    /// </summary>
    public static class GridStyleSettingNames
    {
        public const string Bordered = "App.TableStyle.Bordered";
        public const string TableSize = "App.TableStyle.TableSize";
        public const string PaginationPosition = "App.TableStyle.PaginationPosition";
    }
}
