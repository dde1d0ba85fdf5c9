/*
 * Marker type naming the ABP localization resource Base.
 */
using Volo.Abp.Localization;

namespace Oblalix.Web.Common.Localization
{
    [LocalizationResourceName("Base")]
    public class BaseLocalizationResource
    {
    }
}
