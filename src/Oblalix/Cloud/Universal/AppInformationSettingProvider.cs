/*
 * Defines two settings for the application title and the home page title and registers them with
 * the ABP setting system through Define.
 */
using Volo.Abp.Localization;
using Volo.Abp.Settings;

namespace Oblalix.Cloud.Universal
{
    public class AppInformationSettingProvider : SettingDefinitionProvider
    {
        public override void Define(ISettingDefinitionContext context)
        {
            // No flags are passed, so both settings keep the SettingDefinition constructor
            // defaults for client visibility, inheritance and encryption.
            context.Add(
                new SettingDefinition(
                    name: "App.AppInformation.AppTitle",
                    defaultValue: "" // 默认应用程序标题。
                ),
                new SettingDefinition(
                    name: "App.AppInformation.HomeTitle",
                    defaultValue: "" // 默认主页标题。
                )
            );
        }
    }
}
