/*
 * Registers ABP setting defaults for the app-information and table-style keys; the table-style
 * settings are visible to clients.
 */
using Volo.Abp.Settings;

namespace Oblalix.Web.Common
{
    public class AppInformationSettingProvider : SettingDefinitionProvider
    {
        public override void Define(ISettingDefinitionContext context)
        {
            // Only AppTitle and HomeTitle get definitions here; the other app-information keys are
            // not defined by this provider.
            context.Add(
                new SettingDefinition(
                    AppInformationSettingNames.AppTitle,
                    "示例应用"
                    ),
                new SettingDefinition(
                AppInformationSettingNames.HomeTitle,
                ""
                )
            );
        }
    }


    public class GridStyleSettingProvider : SettingDefinitionProvider
    {
        public override void Define(ISettingDefinitionContext context)
        {
            // All defaults are strings, Bordered included. WithProviders limits
            // PaginationPosition, and only PaginationPosition, to the providers named D, C, G and
            // T.
            context.Add(
                new SettingDefinition(
                    GridStyleSettingNames.TableSize,
                    "Default",
                    isVisibleToClients: true
                    ),
                new SettingDefinition(
                GridStyleSettingNames.Bordered,
                "true",
                isVisibleToClients: true
                ),
            new SettingDefinition(
                GridStyleSettingNames.PaginationPosition,
                "bottomRight",
                isVisibleToClients: true
            ).WithProviders("D", "C", "G", "T")
            );
        }
    }
}
