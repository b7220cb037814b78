using AutoMapper;

using NLog;

using System;
using System.Diagnostics;

namespace AppService
{
    /// <summary>
    /// Extension methods to profile the initialization process.
    /// </summary>
    /// <remarks>
    /// This way it is easy to find out what is causing slow start up time.
    /// >
    /// By default we use NLog Trace level to log the time it took to perform the operation.
    /// </remarks>
    static class InitProfilingExtensions
    {
        /// <summary>
        /// Null until start-up assigns it; every log call uses ?. so the wrappers still run without
        /// logging.
        /// </summary>
        internal static NLog.ILogger? Logger { get; set; }

        /// <summary>
        /// Profiled call to <see cref="Profile.CreateMap"/>
        /// </summary>
        /// <typeparam name="TSource">Source type to map</typeparam>
        /// <typeparam name="TDestination">Destination type to map</typeparam>
        /// <param name="profile"><see cref="Profile"/> where to create the map</param>
        /// <returns><see cref="IMappingExpression{TSource, TDestination}"/> set to map from <typeparamref name="TSource"/> to <typeparamref name="TDestination"/></returns>
        internal static IMappingExpression<TSource, TDestination> LogCreateMap<TSource, TDestination>(this IProfileExpression profile)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            Logger?.Trace("[INIT] Creating Map {TypeName}->{TDestination}...", typeof(TSource).Name, typeof(TDestination).Name);
            var map = profile.CreateMap<TSource, TDestination>();
            var elapsed = stopwatch.Elapsed;
            Logger?.Trace("[INIT] Creating Map {TypeName}->{TDestination} completed in {Time:N3}ms", typeof(TSource).Name, typeof(TDestination).Name, elapsed.TotalMilliseconds);
            if (elapsed > LongTimeThreshold)
            {
                Logger?.Warn("[INIT] Creating Map {TypeName}->{TDestination} took a long time: {Time:N3}ms", typeof(TSource).Name, typeof(TDestination).Name, elapsed.TotalMilliseconds);
            }

            stopwatch.Stop();
            return map;
        }

        /// <summary>
        /// Profiled call to <see cref="IMappingExpression{TSource, TDestination}.ReverseMap"/>
        /// </summary>
        /// <typeparam name="TSource">Source type for reverse map</typeparam>
        /// <typeparam name="TDestination">Destination type for reverse map</typeparam>
        /// <param name="map"><see cref="IMappingExpression{TSource, TDestination}"/> to create a reverse map from</param>
        /// <returns>Reverse of <paramref name="map"/>.</returns>
        internal static IMappingExpression<TSource, TDestination> LogReverseMap<TSource, TDestination>(this IMappingExpression<TSource, TDestination> map)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            Logger?.Trace("[INIT] Creating reverse map of {TypeName}->{TDestination}...", typeof(TSource).Name, typeof(TDestination).Name);
            // The reverse map returned by ReverseMap is discarded; the original forward map is
            // returned so the caller's chain keeps configuring TSource->TDestination.
            map.ReverseMap();
            var elapsed = stopwatch.Elapsed;
            Logger?.Trace("[INIT] Creating reverse map of {TypeName}->{TDestination} completed in {Time:N3}ms",
                typeof(TSource).Name, typeof(TDestination).Name, elapsed.TotalMilliseconds);
            if (elapsed > LongTimeThreshold)
            {
                Logger?.Warn("[INIT] Creating reverse map of {TypeName}->{TDestination} took a long time: {Time:N3}ms",
                    typeof(TSource).Name, typeof(TDestination).Name, elapsed.TotalMilliseconds);
            }

            stopwatch.Stop();
            return map;
        }

        /// <summary>
        /// Threshold after which an operation is logged as a warning.
        /// </summary>
        internal static TimeSpan LongTimeThreshold { get; set; } =
            TimeSpan.FromMilliseconds(
                value: 500);
    }
}
