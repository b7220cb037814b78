/*
 * Manages the device's system clock through timedatectl, systemctl and the systemd-timesyncd
 * config file. EnableNtp and DisableNtp both go through SetNtp, which runs timedatectl set-ntp and
 * turns its exit code into a LinuxError. The server list is read and written as whole-file text,
 * with parsing and rewriting handed to ITimesyncdConfigOperations. GetTimeStatusData runs
 * timedatectl twice and scrapes its text output. The config path is picked once in the constructor
 * and used by every later file access.
 */
using Microsoft.Extensions.Logging;
using LinuxExt.Interfaces;
using LinuxExt.FilePath.Interface;
using LinuxExt.Types;
using LinuxExt.FileOperation;

namespace LinuxExt.Providers;

/// <inheritdoc />
public class NtpTimeProvider : INtpTimeProvider
{
    private readonly ILogger logger;
    private readonly ILinuxProcessControlProvider processProvider;
    private readonly ITimesyncdConfigOperations configOperations;
    private readonly IFileSystemOperationProvider fileSystemOperationProvider;

    private readonly string timedatectl = "timedatectl";
    private readonly string systemctl = "systemctl";
    /// <summary>
    /// Not readonly, because the constructor may swap it for the development fallback path.
    /// </summary>
    private string timesyncdPath = "/etc/systemd/timesyncd.conf";

    public NtpTimeProvider(ILogger<NtpTimeProvider> logger, ILinuxProcessControlProvider processProvider, ITimesyncdConfigOperations configOperations, IFileSystemOperationProvider fileSystemOperationProvider)
    {
        this.logger = logger;
        this.processProvider = processProvider;
        this.configOperations = configOperations;
        this.fileSystemOperationProvider = fileSystemOperationProvider;

        // When the system config file is absent, all later reads and writes go to
        // windows-dev-config/systemd/timesyncd.conf under the current directory, and this check is
        // not repeated.
        if (!this.fileSystemOperationProvider.File.Exists(timesyncdPath))
        {
            this.logger.LogInformation("Filepath {Filepath} couldn't be found. Using windows config file.", timesyncdPath);
            timesyncdPath = Path.Combine(fileSystemOperationProvider.Directory.GetCurrentDirectory(), "windows-dev-config", "systemd", "timesyncd.conf");
        }
    }
    
    /// <inheritdoc/>
    public LinuxError EnableNtp()
    {
        // SetNtp never returns NotDefined here, because only Unknown leads to that.
        var result = SetNtp(TimeRunningMethod.NTP);

        var log = result switch
        {
            LinuxError.None => "Ntp successfully enabled",
            LinuxError.Failure => "Ntp not enabled",
            _ => "Unknown Ntp Error"
        };

        if (result == LinuxError.None)
        {
            logger.LogInformation("Ntp Configuration successful");
            return LinuxError.None;
        }

        logger.LogError("Ntp Configuration unsuccessful: Servers successfully written, {ErrorMsg}", log);

        // The error code from SetNtp is passed back unchanged, unlike DisableNtp, which folds
        // every error into Failure.
        return result;
    }

    /// <inheritdoc/>
    public LinuxError DisableNtp()
    {
        var result = this.SetNtp(TimeRunningMethod.FreeRunning);

        if (result != LinuxError.None)
        {
            logger.LogError("Error, could not set NTP method to FreeRunning.");
            return LinuxError.Failure;
        }

        return result;
    }

    /// <inheritdoc />
    public LinuxError UpdateNtpServers(List<string> ntpServers)
    {
        // Blank and whitespace-only entries are dropped first, so a list such as ["", " "] counts
        // as empty and is rejected as LinuxError.Empty.
        var ntpServersFiltered = new List<string>(ntpServers.Where(s => !string.IsNullOrWhiteSpace(s)));

        if (ntpServersFiltered.Count <= 0)
        {
            logger.LogError("Ntp Configuration unsuccessful: Servers are empty");
            return LinuxError.Empty;
        }

        bool success = false;
        string configurationString = string.Empty;

        try
        {
            // Any read or parse exception is caught and reported as Failure before the file is
            // touched.
            string oldConfig = fileSystemOperationProvider.File.ReadAllText(this.timesyncdPath);
            (success, configurationString) = configOperations.UpdateTimesyncdConfig(oldConfig, ntpServersFiltered);
        }
        catch (Exception e)
        {
            logger.LogError(e, "Failed to update the timesyncd.conf file");
            return LinuxError.Failure;
        }

        // This write is outside the try, so an I/O exception here reaches the caller instead of
        // becoming a LinuxError.
        fileSystemOperationProvider.File.WriteAllText(this.timesyncdPath, configurationString);

        // The flag from UpdateTimesyncdConfig alone decides the result returned after the write.
        if (!success)
        {
            return LinuxError.Failure;
        }
        
        return LinuxError.None;
    }

    /// <inheritdoc />
    public List<string> GetTimeSettingsServers()
    {
        // A missing or unreadable file throws to the caller; nothing here catches it.
        var fileContent = fileSystemOperationProvider.File.ReadAllText(this.timesyncdPath);
        return configOperations.ParseTimesyncdConfig(fileContent);
    }

    /// <inheritdoc />
    public (TimeRunningMethod method, DateTime date, string ntpServer, bool isSynced) GetTimeStatusData()
    {
        var timeRunningMethod = TimeRunningMethod.Unknown;
        var systemTime = DateTime.MinValue;
        var ntpServer = string.Empty;
        var ntpStatus = false;

        // Get Timedatectl Status
        var args = string.Empty;
        // Plain timedatectl with no arguments prints the overall status. A nonzero exit skips all
        // parsing, and the caller gets the defaults above: Unknown, DateTime.MinValue, an empty
        // server and false.
        var result = this.processProvider.Execute(this.timedatectl, args, ProcessStartType.Wait, out var stdout, true, out var stderr);

        if (result != 0)
        {
            logger.LogError("{Timedatectl} was not executed properly with status code {Result}", this.timedatectl, result);
        }
        else
        {
            // Get Timesync Status
            args = "timesync-status";
            // The exit code of the timesync-status call is not checked; only its output is parsed.
            this.processProvider.Execute(this.timedatectl, args, ProcessStartType.Wait, out var stdoutTimedate, true, out stderr);

            try
            {
                // First get the server if we are synchronized
                string[] lines = stdoutTimedate.Split("\n");
                if (lines.Length > 0 && lines[0].Contains("Server:"))
                {
                    // For a first line "Server: A (B)" the segments are ["Server:", "A", "(B)"],
                    // so the name in brackets, B, is taken with its brackets removed. With only
                    // "Server: A", A is used.
                    string[] segments = lines[0].TrimStart().Split(" ");
                    if (segments.Length > 2)
                    {
                        ntpServer = segments[2].Replace("(", string.Empty).Replace(")", string.Empty);
                    }
                    else if (segments.Length > 1)
                    {
                        ntpServer = segments[1];
                    }
                    else
                    {
                        ntpServer = string.Empty;
                    }
                }
                else
                {
                    ntpServer = string.Empty;
                }

                // then timedatectl
                foreach (var line in stdout.Split("\n"))
                {
                    if (line.Contains("Local time:"))
                    {
                        var lineParts = line.Replace("Local time:", string.Empty).TrimStart().Split(" ");
                        // After "Local time:" is removed, part 0 is the weekday and parts 1 and 2
                        // are the date and time. A format mismatch or a short line throws, and the
                        // catch below keeps whatever was parsed up to that point.
                        systemTime = DateTime.ParseExact($"{lineParts[1]} {lineParts[2]}", "yyyy-MM-dd HH:mm:ss",
                            System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else if (line.Contains("clock synchronized"))
                    {
                        ntpStatus = line.Contains("yes");
                    }
                    else if (line.Contains("NTP service"))
                    {
                        // Any "NTP service" line without "inactive" counts as NTP.
                        timeRunningMethod = line.Contains("inactive") ? TimeRunningMethod.FreeRunning : TimeRunningMethod.NTP;
                    }
                }
            }
            catch (Exception e)
            {
                // Only the message is logged, and the partly filled tuple is still returned.
                logger.LogError("An Error has occurred : {ErrorMsg}", e.Message);
            }
        }

        return (timeRunningMethod, systemTime, ntpServer, ntpStatus);
    }

    /// <inheritdoc />
    public void RestartService()
    {
        logger.LogTrace("Restarting date and timesyncd service on the device...");
        try
        {
            var args = "restart systemd-timesyncd";
            // A nonzero exit code or an exception is only logged; callers get no result.
            var resultCode = this.processProvider.Execute(this.systemctl, args, ProcessStartType.Wait);
            if (resultCode != 0)
            {
                logger.LogError("Failed to change time using {ExecutableName} - exit code is {ProcessExitCode}", this.systemctl, resultCode);
            }
        }
        catch (Exception e)
        {
            logger.LogError(e, "An error was encountered when attempting to restart the time service");
        }
    }

    /// <summary>
    /// Set if using NTP or not
    /// </summary>
    /// <param name="method">Selected Method</param>
    /// <returns>True false depending on parameters</returns>
    internal LinuxError SetNtp(TimeRunningMethod method)
    {
        logger.LogDebug("Setting NTP to {method}...", method);

        try
        {
            // Checked before any process runs, so Unknown never reaches timedatectl.
            if (method == TimeRunningMethod.Unknown)
            {
                logger.LogError($"Cannot set Device Time settings to Unknown");
                return LinuxError.NotDefined;
            }
            
            // NTP gives "set-ntp on"; FreeRunning gives "set-ntp no".
            var args = $"set-ntp {(method == TimeRunningMethod.NTP ? "on" : "no")}";
            var result = this.processProvider.Execute(this.timedatectl, args, ProcessStartType.Wait);
            if (result != 0)
            {
                logger.LogError("{Timedatectl} was not executed properly with status code {Result}", this.timedatectl, result);
                return LinuxError.Failure;
            }
        }
        catch (Exception e)
        {
            logger.LogError(e, "An error was encountered when attempting set the NTP to {TimeKeepingMethod}", method);
            return LinuxError.Failure;
        }

        return LinuxError.None;
    }
}
