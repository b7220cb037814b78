namespace LinuxExt.Interfaces;

/// <summary>
/// Reboots the device.
/// </summary>
public interface IRebootProvider
{
    /// <summary>
    /// Raised when a reboot has been asked for, before it takes place.
    /// </summary>
    event EventHandler? Rebooting;

    /// <summary>
    /// Reboots the device after the given delay.
    /// </summary>
    void RebootIn(TimeSpan timeSpan);
}
