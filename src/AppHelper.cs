/*
 * A singleton bundle of unrelated helpers: a time-based identifier generator guarded by a
 * distributed lock, a generator of random 18-character identity-style codes ending in a weighted
 * check character, newline replacement on HTML-encoded text, caller-name capture, and a shortcut
 * to the BaseLocalizationResource localizer. The only state is the injected lock and localizer
 * factory.
 */
using System;
using System.Web;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Oblalix.Web.Common.Localization;
using Microsoft.Extensions.Localization;
using System.Runtime.CompilerServices;
using Volo.Abp.DependencyInjection;
using Volo.Abp.DistributedLocking;

namespace Oblalix.Web.Common;

public class AppHelper : IAppHelper, ISingletonDependency
{
    private readonly IAbpDistributedLock _distributedLock;
    private readonly IStringLocalizerFactory _stringLocalizerFactory;
    public AppHelper(IAbpDistributedLock distributedLock, IStringLocalizerFactory stringLocalizerFactory)
    {
        _distributedLock = distributedLock;
        _stringLocalizerFactory = stringLocalizerFactory;
    }

    /// <summary>
    /// When the lock is obtained, the result is the tick count of the current UTC time moved back
    /// 20 years. Otherwise it is the current year, those ticks and a random number from 1000 to
    /// 9998 concatenated, so the two paths give strings of different lengths.
    /// </summary>
    public async Task<string> CreateUniqueIdAsync()
    {
        var handle = await _distributedLock.TryAcquireAsync("MyUniqueId");
        try
        {
            if (handle != null)
            {
                // 获取唯一编号
                return DateTime.UtcNow.AddYears(-20).Ticks.ToString();
            } 
        }
        finally
        {
            if (handle != null)
            {
                await handle.DisposeAsync();
            }
        }
        return $"{DateTime.UtcNow.Year}{DateTime.UtcNow.AddYears(-20).Ticks}{new Random().Next(1000, 9999)}";
    }

    /// <summary>
    /// Builds 17 digits in order: a prefix from the fixed table, two digits 01–19, two digits
    /// 01–98, a yyyyMMdd birth date, and three digits 000–998. A check character is then appended.
    /// No await occurs; the result is ready when the task is returned.
    /// </summary>
    public async Task<string> CreateIdCodeAsync()
    {
        // 1. 随机生成前两位（地区码）
        string[] regionCodes = { "11", "12", "13", "14", "15", "21", "22", "23", "31", "32", "33", "34", "35", "36", "37", "41", "42", "43", "44", "45", "46", "50", "51", "52", "53", "54", "61", "62", "63", "64", "65" };
        // Seeding from a fresh Guid's hash gives each call its own seed, so calls made close
        // together do not repeat sequences.
        Random rand = new Random(Guid.NewGuid().GetHashCode());
        string region = regionCodes[rand.Next(regionCodes.Length)];

        // 2. 随机生成第 3、4 位（省市代码）
        string province = rand.Next(1, 20).ToString("00");
        string city = rand.Next(1, 99).ToString("00");

        string areaCode = region + province + city;

        // 3. 随机生成出生日期（确保年龄满足 18 - 60 岁）
        int minAge = DateTime.Now.Year - 60;
        int maxAge = DateTime.Now.Year - 18;
        int birthYear = rand.Next(minAge, maxAge + 1);
        int birthMonth = rand.Next(1, 13);
        // The day range comes from DaysInMonth for the chosen year and month, so 29 February only
        // appears in leap years.
        int birthDay = rand.Next(1, DateTime.DaysInMonth(birthYear, birthMonth) + 1);
        string birthDate = $"{birthYear:D4}{birthMonth:D2}{birthDay:D2}";

        // 4. 随机生成顺序码（后三位）
        string orderCode = rand.Next(0, 999).ToString("000");

        // 5. 组合前 17 位
        string idCard = areaCode + birthDate + orderCode;

        // 6. 计算校验码
        int[] weights = { 7, 9, 10, 5, 8, 4, 2, 1, 6, 3, 7, 9, 10, 5, 8, 4, 2 };
        char[] checkCodes = { '1', '0', 'X', '9', '8', '7', '6', '5', '4', '3', '2' };

        int sum = 0;
        // Each digit's numeric value is multiplied by its weight, and sum % 11 indexes checkCodes.
        // For example, a sum of 202 gives 202 % 11 = 4, which selects '8'.
        for (int i = 0; i < 17; i++)
        {
            sum += (idCard[i] - '0') * weights[i];
        }

        char checkCode = checkCodes[sum % 11];

        // 7. 生成最终身份证号
        return idCard + checkCode;
    }

    /// <summary>
    /// The input is HTML-encoded before newlines are replaced, so replaceStr itself is inserted
    /// unencoded. A CRLF pair counts as one match, and lone LF or CR are also replaced.
    /// </summary>
    public string ReplaceEnvironmentNewline(string str, string replaceStr)
    {
        return Regex.Replace(HttpUtility.HtmlEncode(str),
            @"\r?\n|\r", replaceStr);
    }

    /// <summary>
    /// The compiler supplies the caller's member name when no argument is passed, so a property
    /// getter calling GetValue() receives that property's name.
    /// </summary>
    public string GetValue([CallerMemberName]string callerMemberName = "")
    {
        return callerMemberName;
    }

    public IStringLocalizer BaseStringLocalizer()
    {
        return _stringLocalizerFactory.Create(typeof(BaseLocalizationResource));
    }
}
