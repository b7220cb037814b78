namespace FrameworkExt;

public static class DictionaryHelper
{
    /// <summary>
    /// True when both dictionaries hold the same keys with equal values (both null counts as equal).
    /// Null comparers use the second dictionary's own key lookup and the values' Equals.
    /// </summary>
    public static bool CompareDictionaries<TKey, TValue>(this IDictionary<TKey, TValue>? first, IDictionary<TKey, TValue>? second, IEqualityComparer<TKey>? keyComparer = null, IEqualityComparer<TValue>? valueComparer = null)
    {
        if (ReferenceEquals(first, second))
        {
            return true;
        }

        if (first is null || second is null || first.Count != second.Count)
        {
            return false;
        }

        IDictionary<TKey, TValue> lookup = keyComparer is null ? second : new Dictionary<TKey, TValue>(second, keyComparer);
        valueComparer ??= EqualityComparer<TValue>.Default;

        return first.All(pair => lookup.TryGetValue(pair.Key, out TValue? value) && valueComparer.Equals(pair.Value, value));
    }

    /// <summary>
    /// Adds every pair of <paramref name="source"/> to <paramref name="target"/>.
    /// </summary>
    public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> target, IEnumerable<KeyValuePair<TKey, TValue>> source)
    {
        foreach (KeyValuePair<TKey, TValue> pair in source)
        {
            target.Add(pair.Key, pair.Value);
        }
    }
}
