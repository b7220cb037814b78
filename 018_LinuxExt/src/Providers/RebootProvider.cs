using Microsoft.Extensions.Logging;
using LinuxExt.Interfaces;
using LinuxExt.Types;

namespace LinuxExt.Providers;

/// <summary>
/// Provides functionality to initiate and execute device reboot operations with event notifications.
/// </summary>
public class RebootProvider : IRebootProvider
{
    private readonly ILogger logger;
    private readonly ILinuxProcessControlProvider linuxProcess;

    /// <summary>
    /// Constructs a RebootProvider with the necessary logging and process control dependencies. 
    /// </summary>
    /// <param name="logger">Logger instance for logging information.</param>
    /// <param name="linuxProcess">Instance of ILinuxProcessControlProvider to handle process-related functionalities.</param>
    public RebootProvider(ILogger<RebootProvider> logger,
        ILinuxProcessControlProvider linuxProcess)
    {
        this.logger = logger;
        this.linuxProcess = linuxProcess;
    }

    /// <summary>
    /// Defines an EventHandler which triggers before a device reboot operation takes place.
    /// </summary>
    public event EventHandler? Rebooting;

    /// <summary>
    /// Initiates a device reboot after the provided delay time-span.
    /// </summary>
    /// <param name="timeSpan">Time-span delay before rebooting.</param>
    public void RebootIn(TimeSpan timeSpan)
    {
        logger.LogDebug("Reboot rebooting device in {RebootDelay} second(s)...", timeSpan.TotalSeconds);

        // Notify subscribers that reboot is initiated 
        Task.Run(() =>
        {
            try
            {
                // Subscribers run on a thread-pool thread, independently of the delay below, so
                // the reboot is not held back by slow handlers.
                Rebooting?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                logger.LogError(e, "An error was encountered when signaling an imminent reboot.");
            }
        });

        // Schedule device reboot after time-span delay
        Task.Run(async () =>
        {
            try
            {
                await Task.Delay(timeSpan);
                // Launch starts each command without waiting; timesyncd is asked to stop before
                // reboot is started.
                linuxProcess.Execute("systemctl",
                    "stop systemd-timesyncd", ProcessStartType.Launch);
                linuxProcess.Execute("reboot", string.Empty, ProcessStartType.Launch);
            }
            catch (Exception e)
            {
                logger.LogError(e, "An error was encountered when attempting the reboot.");
            }
        });
    }
}
