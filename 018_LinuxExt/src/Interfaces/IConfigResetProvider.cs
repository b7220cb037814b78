namespace LinuxExt.Interfaces;

/// <summary>
/// Resets the device configuration.
/// </summary>
public interface IConfigResetProvider
{
    /// <summary>
    /// Schedules the reset script; true when it was scheduled, else false and the cause.
    /// </summary>
    /// <param name="clearKeys">Whether the device keys are cleared too.</param>
    (bool result, string failureCause) ResetCompleteConfiguration(bool clearKeys);
}
