// Stand-in for ABP's Volo.Abp.Validation: the validation localization resource type.
using Volo.Abp.Localization;

namespace Volo.Abp.Validation.Localization;

[LocalizationResourceName("AbpValidation")]
public class AbpValidationResource
{
}
