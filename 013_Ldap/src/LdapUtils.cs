using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ldap;

public static class LdapUtils
{
    public static bool IsDomainUser(string? name) =>
        name?.Split(new[] {'@'}, StringSplitOptions.RemoveEmptyEntries).Length == 2 ||
        name?.Split(new[] {'\\'}, StringSplitOptions.RemoveEmptyEntries).Length == 2;

    public static string UserNameFragment(string? name)
    {
        // '@' is checked before '\', so a name holding both is read as user@domain; null and names
        // with neither give an empty string.
        if (name?.Contains('@') == true)
        {
            return name.Split(new[] {'@'})[0];
        }

        if (name?.Contains('\\') == true)
        {
            return name.Split(new[] {'\\'})[1];
        }

        return string.Empty;
    }

    public static string DomainNameFragment(string? name)
    {
        if (name?.Contains('@') == true)
        {
            return name.Split(new[] {'@'})[1];
        }

        if (name?.Contains('\\') == true)
        {
            return name.Split(new[] {'\\'})[0];
        }

        return string.Empty;
    }

    public static string ToDownLevelLogonName(string? name)
    {
        var result = DomainNameFragment(name);

        // A name with no dot, such as "CORP\bob", keeps the domain "CORP" as it is, with the user.
        if (result?.Contains('.') == true)
        {
            var domainParts =
                result.Split(new[] {'.'},
                    StringSplitOptions.RemoveEmptyEntries);
            if (domainParts.Length > 1)
            {
                result = domainParts[0];
            }

            return result + "\\" + UserNameFragment(name);
        }

        // Without a domain fragment the result is empty, not the bare user name.
        return string.IsNullOrEmpty(result) ? result : result + "\\" + UserNameFragment(name);
    }

    /// <summary>
    /// Example: "corp.example.com" becomes "DC=CORP,DC=EXAMPLE,DC=COM", since the whole joined
    /// result is upper-cased.
    /// </summary>
    public static string ToDistinguishedName(string name)
    {
        var result = new List<string>(name.Split('.'));
        result = result.Select(x => "DC=" + x).ToList();
        return string.Join(",", result).ToUpperInvariant();
    }

    public static string ToFQDNName(string? name)
    {
        if (name?.ToUpperInvariant().Contains("DC=") == true)
        {
            // Starts at the first "DC=" in any case, drops the first three characters of each
            // comma-separated part and lower-cases the join: "CN=bob,DC=Corp,DC=Com" gives
            // "corp.com".
            var result = new List<string>(name[name.ToUpperInvariant().IndexOf("DC=")..]
                .Split(','));
            result = result.Select(x => x[3..]).ToList();
            return string.Join(".", result).ToLowerInvariant();
        }

        return string.Empty;
    }

    public static string EscapeLdapSearchFilter(string searchFilter)
    {
        var escapedSearchFilter = new StringBuilder();

        // Each listed character becomes a backslash plus its two-digit hex ASCII code, so "a*(b)"
        // becomes "a\2a\28b\29"; all other characters pass through unchanged.
        foreach (var currentChar in searchFilter.ToCharArray())
        {
            switch (currentChar)
            {
                case '\\':
                    escapedSearchFilter.Append(@"\5c");
                    break;
                case '*':
                    escapedSearchFilter.Append(@"\2a");
                    break;
                case '(':
                    escapedSearchFilter.Append(@"\28");
                    break;
                case ')':
                    escapedSearchFilter.Append(@"\29");
                    break;
                case '\0':
                    escapedSearchFilter.Append(@"\00");
                    break;
                case '/':
                    escapedSearchFilter.Append(@"\2f");
                    break;
                default:
                    escapedSearchFilter.Append(currentChar);
                    break;
            }
        }

        return escapedSearchFilter.ToString();
    }
}
