using LinuxExt.Types;

namespace LinuxExt.Interfaces;

/// <summary>
/// NTP time synchronisation of the host.
/// </summary>
public interface INtpTimeProvider
{
    LinuxError EnableNtp();

    LinuxError DisableNtp();

    /// <summary>
    /// Writes the servers into the timesyncd configuration; Empty when no server is given.
    /// </summary>
    LinuxError UpdateNtpServers(List<string> ntpServers);

    List<string> GetTimeSettingsServers();

    (TimeRunningMethod method, DateTime date, string ntpServer, bool isSynced) GetTimeStatusData();

    void RestartService();
}
