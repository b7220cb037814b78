using Microsoft.Extensions.Hosting.Systemd;
using Microsoft.Extensions.Logging;

namespace LinuxExt.Tools;

/// <summary>
/// Keeps systemd's watchdog fed: when the service runs under systemd with a watchdog
/// (NOTIFY_SOCKET and WATCHDOG_USEC set), sends WATCHDOG=1 every half watchdog period from its
/// construction on. Does nothing otherwise.
/// </summary>
public sealed class SystemdWatchdogHandler : IDisposable
{
    private static readonly ServiceState WatchdogState = new("WATCHDOG=1");
    private readonly SystemdNotifier notifier = new();
    private readonly Timer? timer;

    public SystemdWatchdogHandler(ILogger<SystemdWatchdogHandler> logger)
    {
        // WATCHDOG_PID, when set, names the process that must send the notifications.
        var watchdogPid = Environment.GetEnvironmentVariable("WATCHDOG_PID");
        if (!notifier.IsEnabled
            || !long.TryParse(Environment.GetEnvironmentVariable("WATCHDOG_USEC"), out var watchdogMicroseconds)
            || watchdogMicroseconds <= 0
            || (!string.IsNullOrEmpty(watchdogPid) && watchdogPid != Environment.ProcessId.ToString()))
        {
            logger.LogInformation("No systemd watchdog to notify.");
            return;
        }

        var period = TimeSpan.FromMicroseconds(watchdogMicroseconds / 2);
        logger.LogInformation("Notifying the systemd watchdog every {Period}.", period);
        timer = new Timer(_ => notifier.Notify(WatchdogState), null, TimeSpan.Zero, period);
    }

    public void Dispose() => timer?.Dispose();
}
