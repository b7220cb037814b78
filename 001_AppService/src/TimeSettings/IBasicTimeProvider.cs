namespace AppService.TimeSettings;

/// <summary>
/// Manual adjustment of the device clock.
/// </summary>
public interface IBasicTimeProvider
{
    /// <summary>
    /// Sets the device clock; a time of unspecified kind is taken as UTC. False when the host
    /// refused the change (for example while NTP synchronization is on).
    /// </summary>
    bool ChangeTime(DateTime dateTime);
}
