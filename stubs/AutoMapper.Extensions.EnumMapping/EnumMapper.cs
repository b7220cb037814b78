// Stand-in for AutoMapper.Extensions.EnumMapping (not served by the registry): the conversion that
// ConvertUsingEnumMapping installs.
namespace AutoMapper.Extensions.EnumMapping;

/// <summary>
/// Converts one enum to another by value, by name or by explicit pairs.
/// </summary>
internal sealed class EnumMapper<TSource, TDestination>
    where TSource : struct, Enum
    where TDestination : struct, Enum
{
    private readonly bool byName;
    private readonly bool ignoreCase;
    private readonly IReadOnlyList<KeyValuePair<TSource, TDestination>> pairs;
    private readonly Dictionary<TSource, TDestination> explicitValues = new();

    public EnumMapper(bool byName, bool ignoreCase, IReadOnlyList<KeyValuePair<TSource, TDestination>> pairs)
    {
        this.byName = byName;
        this.ignoreCase = ignoreCase;
        this.pairs = pairs;
        foreach (var pair in pairs)
        {
            explicitValues[pair.Key] = pair.Value;
        }
    }

    public TDestination Map(TSource source)
    {
        if (explicitValues.TryGetValue(source, out TDestination destination))
        {
            return destination;
        }

        // A value with no name on the destination side (or an unnamed source value) keeps its number.
        if (byName && Enum.GetName(source) is string name && Enum.TryParse(name, ignoreCase, out destination) && Enum.IsDefined(destination))
        {
            return destination;
        }

        return (TDestination)Enum.ToObject(typeof(TDestination), Convert.ToInt64(source));
    }

    /// <summary>
    /// The same rules the other way round; where several sources go to one destination, the first pair wins.
    /// </summary>
    public EnumMapper<TDestination, TSource> Reverse()
    {
        var reversed = new List<KeyValuePair<TDestination, TSource>>();
        foreach (var pair in pairs)
        {
            if (!reversed.Exists(p => p.Key.Equals(pair.Value)))
            {
                reversed.Add(new(pair.Value, pair.Key));
            }
        }

        return new(byName, ignoreCase, reversed);
    }
}
