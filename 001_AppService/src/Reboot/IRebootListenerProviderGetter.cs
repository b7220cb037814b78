using System;
using FrameworkExt;

namespace AppService.Reboot;

/// <summary>
///     Provides settings for the application to reboot services that need it.
/// </summary>
public interface IRebootListenerProviderGetter
{
    /// <summary>
    /// Rebooting announces that the device is going down, while RebootNeeded only reports that a
    /// reboot is pending.
    /// </summary>
    event EventHandler Rebooting;

    /// <summary>
    /// The argument carries the new reboot-needed state.
    /// </summary>
    event EventHandler<EventArgs<bool>> RebootNeeded;

    /// <summary>
    ///     Is the Serial Service in need of a reboot based on its settings changing.
    /// </summary>
    bool IsRebootNeeded { get; }
}
