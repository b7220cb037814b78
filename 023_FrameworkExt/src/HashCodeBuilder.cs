using System.Collections;

namespace FrameworkExt;

/// <summary>
/// Builds a hash code from values added one by one. A collection adds the sum of its elements'
/// hash codes, so it hashes the same in any order, as order-insensitive ContentEqual compares it.
/// </summary>
public class HashCodeBuilder
{
    public HashCodeBuilder(int seed)
    {
        Hash = seed;
    }

    /// <summary>
    /// The hash code of all values added so far.
    /// </summary>
    public int Hash { get; private set; }

    public void Add<T>(T value)
    {
        if (value is IEnumerable collection and not string)
        {
            int sum = 0;
            foreach (object? item in collection)
            {
                sum = unchecked(sum + (item?.GetHashCode() ?? 0));
            }

            Combine(sum);
        }
        else
        {
            Combine(value?.GetHashCode() ?? 0);
        }
    }

    public void Add<T>(IEnumerable<T> values)
    {
        Add<IEnumerable<T>>(values);
    }

    public override int GetHashCode()
    {
        return Hash;
    }

    private void Combine(int hash)
    {
        Hash = unchecked(Hash * 31 + hash);
    }
}
