using System.Text.RegularExpressions;

namespace FrameworkExt;

public static class StringExtensions
{
    /// <summary>
    /// Inserts a space at each lower-to-upper case boundary: "LeftControl" becomes "Left Control".
    /// </summary>
    public static string SplitOnCamelCase(this string value)
    {
        return Regex.Replace(value, "(?<=[a-z0-9])(?=[A-Z])", " ");
    }

    /// <summary>
    /// Replaces only the first occurrence of <paramref name="oldValue"/>; the string is returned unchanged when it has none.
    /// </summary>
    public static string ReplaceFirst(this string value, string oldValue, string newValue)
    {
        int index = value.IndexOf(oldValue, StringComparison.Ordinal);
        return index < 0 ? value : string.Concat(value.AsSpan(0, index), newValue, value.AsSpan(index + oldValue.Length));
    }

    /// <summary>
    /// "true" or "false", as JSON and query strings write booleans.
    /// </summary>
    public static string ToLowerString(this bool value)
    {
        return value ? "true" : "false";
    }

    /// <summary>
    /// The enum member's name in lower case.
    /// </summary>
    public static string ToLowerString(this Enum value)
    {
        return value.ToString().ToLowerInvariant();
    }
}
