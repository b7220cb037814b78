/*
 * Sets the system clock by running timedatectl through the injected process provider. The
 * requested time is first converted to UTC, and the result is reported as a bool from the exit
 * code.
 */
using System.Globalization;
using LinuxExt;
using LinuxExt.Interfaces;

namespace AppService.TimeSettings;

/// <summary>
/// Sets the device clock with the host's <c>timedatectl set-time</c>.
/// </summary>
public class BasicTimeProvider : IBasicTimeProvider
{
    private const string Timedatectl = "timedatectl";

    private readonly ILogger logger;
    private readonly ILinuxProcessControlProvider processProvider;

    public BasicTimeProvider(ILogger<BasicTimeProvider> logger, ILinuxProcessControlProvider processProvider)
    {
        this.logger = logger;
        this.processProvider = processProvider;
    }

    /// <inheritdoc />
    public bool ChangeTime(DateTime dateTime)
    {
        // Only Local values are converted. Utc and Unspecified values pass unchanged, so an
        // Unspecified value is treated as UTC.
        var utcTime = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
        // The invariant culture fixes the digits and separators whatever the host culture is. The
        // UTC suffix gives the zone, and fractions of a second are dropped.
        var args = $"set-time \"{utcTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)} UTC\"";

        var resultCode = processProvider.Execute(Timedatectl, args, ProcessStartType.Wait, out _, true, out var error);
        if (resultCode != 0)
        {
            logger.LogError("Failed to change time using {ExecutableName} - exit code is {ProcessExitCode}: {Error}", Timedatectl, resultCode, error);
            return false;
        }

        logger.LogInformation("Device time set to {Time:u}", utcTime);
        return true;
    }
}
