using AutoMapper;

using NLog;

using System;
using System.Diagnostics;

using Microsoft.Extensions.DependencyInjection;

using IConfigurationProvider = AutoMapper.IConfigurationProvider;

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
        /// Profiled call to <see cref="Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetService(IServiceProvider)"/>.
        /// </summary>
        /// <typeparam name="TReturn">The type of the service.</typeparam>
        /// <param name="serviceProvider"><see cref="IServiceProvider"/> to retrieve the service object</param>
        /// <returns>A service object of type <typeparamref name="TReturn"/>.</returns>
        internal static TReturn? LogGetService<TReturn>(this IServiceProvider serviceProvider)
        {
            // Each wrapper times only the wrapped call, logs the duration at Trace level, and adds
            // a Warn when it exceeds LongTimeThreshold. For example, 612.345 ms is logged as
            // "612.345ms" and warned on with the default 500 ms.
            Stopwatch stopwatch = Stopwatch.StartNew();
            Logger?.Trace("[INIT] Getting service {TypeName}...", typeof(TReturn).Name);
            // Returns default when the service is not registered; absence is not treated as an
            // error here.
            TReturn? service = serviceProvider.GetService<TReturn>();
            var elapsed = stopwatch.Elapsed;
            Logger?.Trace("[INIT] Got {TypeName} service in {Time:N3}ms", typeof(TReturn).Name, elapsed.TotalMilliseconds);
            // The comparison is strict, so a call that takes exactly the threshold is not warned
            // about.
            if (elapsed > LongTimeThreshold)
            {
                Logger?.Warn("[INIT] Getting {TypeName} service took a long time: {Time:N3}ms", typeof(TReturn).Name, elapsed.TotalMilliseconds);
            }

            // Elapsed has already been read, so stopping here has no effect on the logged time.
            stopwatch.Stop();

            return service;
        }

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
        /// Profiled call to <see cref="IConfigurationProvider.AssertConfigurationIsValid"/>.
        /// </summary>
        /// <param name="configurationProvider"><see cref="IConfigurationProvider"/> configuration to assert if it is valid</param>
        internal static void LogAssertConfigurationIsValid(this IConfigurationProvider configurationProvider)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            Logger?.Trace("[INIT] Asserting if configuration is valid...");
            // Exceptions from an invalid configuration propagate without the completion or
            // slow-call messages being logged.
            configurationProvider.AssertConfigurationIsValid();
            var elapsed = stopwatch.Elapsed;
            Logger?.Trace("[INIT] Asserting if configuration is valid completed in {Time:N3}ms", elapsed.TotalMilliseconds);
            if (elapsed > LongTimeThreshold)
            {
                Logger?.Warn("[INIT] Asserting if configuration is valid took a long time: {Time:N3}ms", elapsed.TotalMilliseconds);
            }

            stopwatch.Stop();
        }

        /// <summary>
        /// Threshold after which an operation is logged as a warning.
        /// </summary>
        internal static TimeSpan LongTimeThreshold { get; set; } =
            TimeSpan.FromMilliseconds(
                value: 500);
    }
}
