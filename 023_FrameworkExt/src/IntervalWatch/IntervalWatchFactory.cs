using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace FrameworkExt.IntervalWatch;

/// <summary>
/// Creates watches that time the interval from <see cref="Create"/> to Dispose and log it as
/// "{Prefix} {caller} took {ms}ms" at Debug level. Disabled or without a logger, watches do nothing.
/// </summary>
public class IntervalWatchFactory
{
    private readonly ILogger? logger;

    public IntervalWatchFactory(ILogger? logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Whether the watches created from now on measure and log.
    /// </summary>
    public bool Enable { get; set; }

    /// <summary>
    /// Tag that starts each timing line.
    /// </summary>
    public string Prefix { get; set; } = string.Empty;

    /// <summary>
    /// Starts a watch for the calling method; disposing it logs the elapsed time.
    /// </summary>
    public IDisposable Create([CallerMemberName] string name = "")
    {
        return Enable && logger is not null ? new Watch(logger, Prefix, name) : NoWatch.Instance;
    }

    private sealed class Watch : IDisposable
    {
        private readonly ILogger logger;
        private readonly string prefix;
        private readonly string name;
        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public Watch(ILogger logger, string prefix, string name)
        {
            this.logger = logger;
            this.prefix = prefix;
            this.name = name;
        }

        public void Dispose()
        {
            if (stopwatch.IsRunning)
            {
                stopwatch.Stop();
                logger.LogDebug("{Prefix} {MethodName} took {Time:N3}ms", prefix, name, stopwatch.Elapsed.TotalMilliseconds);
            }
        }
    }

    private sealed class NoWatch : IDisposable
    {
        public static readonly NoWatch Instance = new();

        public void Dispose()
        {
        }
    }
}
