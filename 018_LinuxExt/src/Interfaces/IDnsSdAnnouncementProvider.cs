namespace LinuxExt.Interfaces;

/// <summary>
/// The information announced through DNS-SD.
/// </summary>
public interface IDnsSdAnnouncementProvider
{
    /// <summary>
    /// Sets the txt record key=value of the announced service.
    /// </summary>
    void UpdateDnsSdAnnouncedInfo(string key, string value);
}
