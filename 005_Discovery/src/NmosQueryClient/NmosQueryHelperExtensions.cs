/*
 * Helpers for building NMOS query requests: values are URL-encoded from their ToString text, and a
 * parameter enters the dictionary only when it carries content, so absent paging or downgrade
 * options add no keys.
 */
using System.Collections;
using InternalTypes.Nmos;
using FrameworkExt;
using NmosTypes;
using System.Collections.Generic;
using System.Text;

namespace Discovery.NmosQueryClient
{
    internal static class NmosQueryHelperExtensions
    {
        internal static string UrlEncode(this object input)
        {
            return System.Web.HttpUtility.UrlEncode(input.ToString());
        }

        /// <summary>
        /// Skips null, blank strings and empty lists or dictionaries; anything else goes in through
        /// Dictionary.Add, so a key that is already present throws.
        /// </summary>
        internal static void AddIfNotNull(this Dictionary<string, object?> parameters, string key, object? value)
        {
            if (value is null)
                return;

            // only non-whitespace strings are valid
            if (value is string str)
            {
                if (string.IsNullOrWhiteSpace(str))
                    return;

                parameters.Add(key, str);
                return;
            }
            if (value is IList list)
            {
                if (list.IsNullOrEmpty())
                    return;

                parameters.Add(key, list);
                return;
            }
            if (value is IDictionary dict)
            {
                if (dict.IsNullOrEmpty())
                    return;

                parameters.Add(key, dict);
                return;
            }

            // Any other non-null value, such as a paging limit of 0, is added unchanged.
            parameters.Add(key, value);
            return;
        }

        /// <summary>
        /// Appends the given text, not the value itself, and only when the value is non-null; it
        /// returns the same builder so calls can be chained.
        /// </summary>
        internal static StringBuilder AppendIfNotNull(this StringBuilder request, object value, string stringToConcat)
        {
            if (value != null)
            {
                request.Append(stringToConcat);
            }

            return request;
        }

        /// <summary>
        /// Changes and returns the same dictionary; order is lowercased before the null check, so a
        /// missing order adds no key.
        /// </summary>
        internal static Dictionary<string, object?> AddPagingAndDowngradeParams(this Dictionary<string, object?> parameters, NmosPaging? paging = null, string? queryDowngrade = null)
        {
            if (paging != null)
            {
                AddIfNotNull(parameters, "paging.since", paging.Since);
                AddIfNotNull(parameters, "paging.until", paging.Until);
                AddIfNotNull(parameters, "paging.limit", paging.Limit);
                AddIfNotNull(parameters, "paging.order", paging.Order?.ToLowerString());
            }

            AddIfNotNull(parameters, "query.downgrade", queryDowngrade);

            return parameters;
        }
    }
}
