using Microsoft.Extensions.Logging;
using LinuxExt.Interfaces;
using LinuxExt.Types;

namespace LinuxExt.Interfaces;

/// <inheritdoc />
public class ConfigResetProvider : IConfigResetProvider
{
    private readonly ILogger logger;
    private readonly ILinuxProcessControlProvider linuxProcess;
    /// <summary>
    /// Indicates that a reset operation is in progress.
    /// </summary>
    private int operationInProgress;

    private readonly string resetConfigurationScriptPath = "/usr/local/bin/reset_config.sh";
    
    /// <summary>
    /// Constructs a ConfigResetProvider with the necessary logging and process control dependencies. 
    /// </summary>
    /// <param name="logger">Logger instance for logging information.</param>
    /// <param name="processProvider">Instance of ILinuxProcessControlProvider to handle process-related functionalities.</param>
    public ConfigResetProvider(ILogger<ConfigResetProvider> logger, ILinuxProcessControlProvider processProvider)
    {
        this.logger = logger;
        this.linuxProcess = processProvider;
    }

    public (bool result, string failureCause) ResetCompleteConfiguration(bool clearKeys)
    {
        // Atomic exchange lets exactly one caller start a reset; later callers get a failure until
        // the flag is cleared.
        if (System.Threading.Interlocked.Exchange(ref operationInProgress, 1) == 1)
        {
            logger.LogError("A reset operation is already in progress."); // something is seriously wrong, so raise error to make evident
            return (false, "A reset operation is already in progress.");
        }

        if (!File.Exists(resetConfigurationScriptPath))
        {
            logger.LogError("Couldn't locate reset script in path: {Path}.", resetConfigurationScriptPath);
            // Cleared here and on a launch exception; after a successful launch the flag stays
            // set, so a second reset in the same process is refused.
            operationInProgress = 0; // mark operation as done
            return (false, $"Couldn't locate reset script in path: {this.resetConfigurationScriptPath}.");
        }
        
        // add duration to avoid broken pipe to stop the script.
        Task.Run(async () =>
        {
            // The one-second delay lets the caller return its response before the script starts.
            await Task.Delay(TimeSpan.FromSeconds(1));
            try
            {
                // Handing the script to "at now" runs it outside this process, so it keeps going
                // if the service is stopped; with keys to clear the script receives "clear-keys" as
                // its argument.
                linuxProcess.Execute("bash", $"-c \"echo \\\"{this.resetConfigurationScriptPath} {(clearKeys ? "clear-keys" : String.Empty)}\\\" | at now\"", ProcessStartType.Launch, out _, false, out _);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception occurred when running reset script.");
                operationInProgress = 0; // mark operation as done, based on exception
            }
        });
        
        logger.LogTrace("Runnning reset script in 1 second...");
        // Success means the script was scheduled, not that it completed; failureCause is null in
        // this case.
        return (true, null);
    }
}
