/*
 * Defines three table style settings (size, border and pagination position) for the ABP setting
 * system. All three are readable by clients and inherited, and only the pagination setting is
 * limited to certain value providers.
 */
using Volo.Abp.Localization;
using Volo.Abp.Settings;

namespace Oblalix.Cloud.Universal
{
    public class GridStyleSettingProvider : SettingDefinitionProvider
    {
        public override void Define(ISettingDefinitionContext context)
        {
            // The default values are strings even for the boolean border flag, so readers must
            // parse "true" themselves.
            context.Add(
                new SettingDefinition(
                    name: "App.TableStyle.TableSize",
                    defaultValue: "Default", // 表格尺寸
                    isVisibleToClients: true,  // true，定义可以从客户端进行获取，或者从服务器端进行获取。设置为false，不能从客户端进行访问
                    isInherited: true, // Default: true，定义是否从上级租户继承最新值。
                    isEncrypted: false // Default: false，用于确定值是否应该加密存储。没有设计加密解密
                ),
                new SettingDefinition(
                    name: "App.TableStyle.Bordered",
                    defaultValue: "true", // 显示表格边框
                    isVisibleToClients: true,  // true，定义可以从客户端进行获取，或者从服务器端进行获取。设置为false，不能从客户端进行访问
                    isInherited: true, // Default: true，定义是否从上级租户继承最新值。
                    isEncrypted: false // Default: false，用于确定值是否应该加密存储。没有设计加密解密
                ),
                new SettingDefinition(
                    name: "App.TableStyle.PaginationPosition",
                    defaultValue: "bottomRight", // 分页条位置
                    isVisibleToClients: true,  // true，定义可以从客户端进行获取，或者从服务器端进行获取。设置为false，不能从客户端进行访问
                    isInherited: true, // Default: true，定义是否从上级租户继承最新值。
                    isEncrypted: false // Default: false，用于确定值是否应该加密存储。没有设计加密解密
                ).WithProviders(new[] { "D", "C", "G", "T" })
            );
        }
    }
}
