using System.Collections;

namespace FrameworkExt;

public static class EnumerableExtensions
{
    /// <summary>
    /// True when the sequence (string, list, dictionary, ...) is null or has no element.
    /// </summary>
    public static bool IsNullOrEmpty<T>(this IEnumerable<T>? source)
    {
        return source is null || !source.Any();
    }

    /// <summary>
    /// True when the non-generic sequence (IList, IDictionary, ...) is null or has no element.
    /// </summary>
    public static bool IsNullOrEmpty(this IEnumerable? source)
    {
        return source switch
        {
            null => true,
            ICollection collection => collection.Count == 0,
            _ => !source.GetEnumerator().MoveNext(),
        };
    }

    /// <summary>
    /// Runs <paramref name="action"/> on each element, in order.
    /// </summary>
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    /// <summary>
    /// Adds <paramref name="item"/> unless the collection already contains it.
    /// </summary>
    public static void AddIfNotExists<T>(this ICollection<T> collection, T item)
    {
        if (!collection.Contains(item))
        {
            collection.Add(item);
        }
    }

    /// <summary>
    /// True when both sequences hold the same elements the same number of times, in any order
    /// (both null counts as equal, one null as different). Elements are matched with Equals only.
    /// </summary>
    public static bool ContentEqual<T>(this IEnumerable<T>? first, IEnumerable<T>? second)
    {
        if (ReferenceEquals(first, second))
        {
            return true;
        }

        if (first is null || second is null)
        {
            return false;
        }

        List<T> remaining = second.ToList();
        foreach (T item in first)
        {
            int index = remaining.FindIndex(other => EqualityComparer<T>.Default.Equals(item, other));
            if (index < 0)
            {
                return false;
            }

            remaining.RemoveAt(index);
        }

        return remaining.Count == 0;
    }

    /// <summary>
    /// True when at least two elements of the sequence are equal.
    /// </summary>
    public static bool AnyDuplicates<T>(this IEnumerable<T> source)
    {
        var seen = new HashSet<T>();
        return source.Any(item => !seen.Add(item));
    }
}
