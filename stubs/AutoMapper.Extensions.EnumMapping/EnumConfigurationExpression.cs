// Stand-in for AutoMapper.Extensions.EnumMapping (not served by the registry): the options of
// ConvertUsingEnumMapping that 001_AppService's mapping profiles call.
namespace AutoMapper.Extensions.EnumMapping;

/// <summary>
/// Rules of an enum-to-enum conversion.
/// </summary>
public interface IEnumConfigurationExpression<TSource, TDestination>
    where TSource : struct, Enum
    where TDestination : struct, Enum
{
    /// <summary>
    /// Each source value goes to the destination value with the same number (the default).
    /// </summary>
    IEnumConfigurationExpression<TSource, TDestination> MapByValue();

    /// <summary>
    /// Each source value goes to the destination value with the same name.
    /// </summary>
    IEnumConfigurationExpression<TSource, TDestination> MapByName(bool ignoreCase = false);

    /// <summary>
    /// <paramref name="source"/> goes to <paramref name="destination"/>, whatever the other rules say.
    /// </summary>
    IEnumConfigurationExpression<TSource, TDestination> MapValue(TSource source, TDestination destination);
}

internal sealed class EnumConfigurationExpression<TSource, TDestination> : IEnumConfigurationExpression<TSource, TDestination>
    where TSource : struct, Enum
    where TDestination : struct, Enum
{
    private readonly List<KeyValuePair<TSource, TDestination>> pairs = new();
    private bool byName;
    private bool ignoreCase;

    public IEnumConfigurationExpression<TSource, TDestination> MapByValue()
    {
        byName = false;
        return this;
    }

    public IEnumConfigurationExpression<TSource, TDestination> MapByName(bool ignoreCase = false)
    {
        byName = true;
        this.ignoreCase = ignoreCase;
        return this;
    }

    public IEnumConfigurationExpression<TSource, TDestination> MapValue(TSource source, TDestination destination)
    {
        pairs.Add(new(source, destination));
        return this;
    }

    internal EnumMapper<TSource, TDestination> CreateMapper() => new(byName, ignoreCase, pairs);
}
