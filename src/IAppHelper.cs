using System;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DistributedLocking;
using Microsoft.Extensions.Localization;
using Oblalix.Web.Common.Localization;

namespace Oblalix.Web.Common
{
    /// <summary>
    /// 与具体环境紧密联系的一些方法
    /// </summary>
    public interface IAppHelper
    {
        /// <summary>
        /// 生成唯一id
        /// </summary>
        /// <returns></returns>
        Task<String> CreateUniqueIdAsync();
        /// <summary>
        /// 生成唯一验证码
        /// </summary>
        /// <returns></returns>
        Task<String> CreateIdCodeAsync();

        /// <summary>
        /// 主要是将 windows 下的 \r\n 替换成 _BR_，否则 linux 下显示会有问题
        /// </summary>
        /// <param name="str"></param>
        /// <param name="replaceStr"></param>
        /// <returns></returns>
        string ReplaceEnvironmentNewline(string str, string replaceStr);

        /// <summary>
        /// 基础本地化
        /// </summary>
        /// <returns></returns>
        IStringLocalizer BaseStringLocalizer();

    }
}
