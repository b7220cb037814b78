using System.Diagnostics;

namespace LinuxExt.Tools;

/// <summary>
/// Logs the memory and CPU use of the process and of the host, read from /proc, at a fixed
/// period. Nothing is logged where /proc is missing.
/// </summary>
public sealed class LinuxStatisticsLogger : IDisposable
{
    private readonly NLog.ILogger logger;
    private readonly Timer timer;
    private TimeSpan lastProcessorTime;
    private DateTime lastSampleTime;

    /// <param name="logger">Logger that receives the statistics.</param>
    /// <param name="period">Time between two samples.</param>
    /// <param name="dueTime">Time before the first sample.</param>
    public LinuxStatisticsLogger(NLog.ILogger logger, TimeSpan period, TimeSpan dueTime)
    {
        this.logger = logger;
        using (var process = Process.GetCurrentProcess())
        {
            lastProcessorTime = process.TotalProcessorTime;
        }

        lastSampleTime = DateTime.UtcNow;
        timer = new Timer(_ => LogStatistics(), null, dueTime, period);
    }

    public void Dispose() => timer.Dispose();

    private void LogStatistics()
    {
        try
        {
            if (!File.Exists("/proc/meminfo"))
            {
                return;
            }

            var system = ReadKilobyteValues("/proc/meminfo");
            var self = ReadKilobyteValues("/proc/self/status");
            var loadAverage = string.Join(' ', File.ReadAllText("/proc/loadavg").Split(' ').Take(3));

            TimeSpan processorTime;
            using (var process = Process.GetCurrentProcess())
            {
                processorTime = process.TotalProcessorTime;
            }

            // CPU use since the last sample, as a share of all cores.
            var now = DateTime.UtcNow;
            var cpuPercent = 100.0 * (processorTime - lastProcessorTime).TotalMilliseconds / Math.Max(1.0, (now - lastSampleTime).TotalMilliseconds) / Environment.ProcessorCount;
            lastProcessorTime = processorTime;
            lastSampleTime = now;

            logger.Info("[STATS] Process memory {ResidentKb} kB (peak {PeakKb} kB), CPU {CpuPercent:N1}% - host memory available {AvailableKb} of {TotalKb} kB, load average {LoadAverage}.",
                self.GetValueOrDefault("VmRSS"), self.GetValueOrDefault("VmHWM"), cpuPercent,
                system.GetValueOrDefault("MemAvailable"), system.GetValueOrDefault("MemTotal"), loadAverage);
        }
        catch (Exception exception)
        {
            logger.Warn(exception, "[STATS] Unable to read the statistics from /proc.");
        }
    }

    /// <summary>
    /// Reads the "Name:   1234 kB" lines of a /proc file.
    /// </summary>
    private static Dictionary<string, long> ReadKilobyteValues(string path)
    {
        var values = new Dictionary<string, long>();
        foreach (var line in File.ReadLines(path))
        {
            var parts = line.Split(':', 2);
            if (parts.Length == 2 && parts[1].TrimEnd().EndsWith("kB") && long.TryParse(parts[1].Trim().Split(' ')[0], out var value))
            {
                values[parts[0]] = value;
            }
        }

        return values;
    }
}
