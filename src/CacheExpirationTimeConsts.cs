/*
 * Holds a shared relative cache expiration, in seconds, as a constant.
 */
namespace Oblalix.Web.Common;

public class CacheExpirationTimeConsts
{
    /// <summary>
    /// 相对过期时间：10秒
    /// </summary>
    public const int RelativeExpirationTime = 10;
}
