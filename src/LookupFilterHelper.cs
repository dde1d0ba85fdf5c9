/*
 * Builds a predicate expression string that joins one condition per dictionary entry with " and ".
 * Entries with a blank key, a null value or blank trimmed text are skipped. A null or empty
 * dictionary yields an empty string.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;

namespace Oblalix.Web.Common;

public class LookupFilterHelper : ILookupFilterHelper, ISingletonDependency
{
    public Task<string> AndFilterToPredicate(Dictionary<string, object?> keyValuePair)
    {
        if (keyValuePair is null || keyValuePair.Count == 0)
            return Task.FromResult(string.Empty);

        var sb = new StringBuilder();

        foreach (var (field, rawValue) in keyValuePair)
        {
            if (string.IsNullOrWhiteSpace(field) || rawValue is null)
                continue;

            var value = rawValue.ToString()?.Trim();
            if (string.IsNullOrWhiteSpace(value))
                continue;

            string condition;

            // int and bool values become exact Equals tests, and anything else becomes a Contains
            // substring test. For example, {Name: "ab", Age: 3, Active: true} gives
            // Name.Contains("ab") and Age.Equals(3) and Active.Equals(true).
            switch (rawValue)
            {
                case int i:
                    condition = $"{field}.Equals({i})";
                    break;
                case bool b:
                    condition = $"{field}.Equals({b.ToString().ToLower()})"; 
                    break;
                default:
                    var escaped = value.Replace("\\", "\\\\").Replace("\"", "\\\"");
                    // Backslashes and double quotes in the trimmed text are escaped so the text
                    // stays inside its quoted literal. Non-string values such as long or DateTime
                    // are matched against Convert.ToString of the field.
                    condition = rawValue is string ? $"{field}.Contains(\"{escaped}\")" : $"Convert.ToString({field}).Contains(\"{escaped}\")";
                    break;
            }

            if (sb.Length > 0)
                sb.Append(" and ");
            sb.Append(condition);
        }

        return Task.FromResult(sb.ToString());
    }
}
