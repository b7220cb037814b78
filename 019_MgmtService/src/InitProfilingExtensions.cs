/*
 * Resolves services from a dependency-injection container while timing each lookup, tracing its
 * start and duration and warning when it exceeds a settable threshold. Logger is assigned from
 * outside; while it is null every log call is skipped, but the service is still resolved and
 * returned.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using NLog;

namespace MgmtService
{
    internal static class InitProfilingExtensions
    {
        internal static NLog.ILogger Logger { get; set; }
        
        internal static TimeSpan LongTimeThreshold { get; set; } = TimeSpan.FromMilliseconds(500.0);

        internal static TReturn LogGetService<TReturn>(this IServiceProvider serviceProvider)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();

            Logger?.Trace("[INIT] Getting service {TypeName}...", typeof(TReturn).Name);

            TReturn service = serviceProvider.GetService<TReturn>();

            TimeSpan elapsed = stopwatch.Elapsed;
            Logger?.Trace("[INIT] Got {TypeName} service in {Time:N3}ms", typeof(TReturn).Name, elapsed.TotalMilliseconds);
            // The comparison is strict, so a lookup taking exactly 500 ms logs only the trace
            // line.
            if (elapsed > LongTimeThreshold)
            {
                Logger?.Warn("[INIT] Getting {TypeName} service took a long time: {Time:N3}ms", typeof(TReturn).Name, elapsed.TotalMilliseconds);
            }

            stopwatch.Stop();

            return service;
        }
    }
}
