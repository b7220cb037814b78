using FrameworkExt;

namespace AppService.Reboot;

/// <summary>
///     Provides settings for the application to reboot services that need it.
/// </summary>
public interface IRebootListenerProvider : IRebootListenerProviderGetter
{
    /// <summary>
    /// Each cause is tracked with its own flag, so pass false to withdraw that cause.
    /// </summary>
    void SignalRebootNeeded(string cause, bool isNeeded);

    void SignalRebooting();
}
