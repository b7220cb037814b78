// Stand-in for AutoMapper.Extensions.EnumMapping (not served by the registry): the members that
// 001_AppService's mapping profiles call. An enum-to-enum map is converted by value (the default),
// by name (optionally ignoring case) and by explicit value pairs, through AutoMapper's ConvertUsing;
// ReverseMap() gets the same rules the other way round.
using System.Linq.Expressions;
using AutoMapper.Execution;
using AutoMapper.Features;

namespace AutoMapper.Extensions.EnumMapping;

/// <summary>
/// Enum mapping on a map between two enum types.
/// </summary>
public static class EnumMappingExpressionExtensions
{
    /// <summary>
    /// Converts the source enum to the destination enum by value.
    /// </summary>
    public static IMappingExpression<TSource, TDestination> ConvertUsingEnumMapping<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mappingExpression)
        where TSource : struct, Enum
        where TDestination : struct, Enum
        => mappingExpression.ConvertUsingEnumMapping(_ => { });

    /// <summary>
    /// Converts the source enum to the destination enum with the rules that <paramref name="options"/> sets.
    /// </summary>
    public static IMappingExpression<TSource, TDestination> ConvertUsingEnumMapping<TSource, TDestination>(this IMappingExpression<TSource, TDestination> mappingExpression, Action<IEnumConfigurationExpression<TSource, TDestination>> options)
        where TSource : struct, Enum
        where TDestination : struct, Enum
    {
        var configuration = new EnumConfigurationExpression<TSource, TDestination>();
        options(configuration);

        EnumMapper<TSource, TDestination> mapper = configuration.CreateMapper();
        mappingExpression.ConvertUsing((source, _, _) => mapper.Map(source));
        // ReverseMap() hands each feature's Reverse() to the reverse map.
        mappingExpression.SetFeature(new EnumMappingFeature<TSource, TDestination>(mapper, isReverse: false));
        return mappingExpression;
    }

    /// <summary>
    /// Carries the enum rules to the reverse map, where no ConvertUsing was called.
    /// </summary>
    private sealed class EnumMappingFeature<TSource, TDestination> : IMappingFeature
        where TSource : struct, Enum
        where TDestination : struct, Enum
    {
        private readonly EnumMapper<TSource, TDestination> mapper;
        private readonly bool isReverse;

        public EnumMappingFeature(EnumMapper<TSource, TDestination> mapper, bool isReverse)
        {
            this.mapper = mapper;
            this.isReverse = isReverse;
        }

        public void Configure(TypeMap typeMap)
        {
            // The forward map already converts through ConvertUsing.
            if (isReverse)
            {
                Expression<Func<TSource, TDestination, ResolutionContext, TDestination>> convert = (source, _, _) => mapper.Map(source);
                typeMap.TypeConverter = new LambdaTypeConverter(convert);
            }
        }

        public IMappingFeature Reverse() => new EnumMappingFeature<TDestination, TSource>(mapper.Reverse(), isReverse: true);
    }
}
