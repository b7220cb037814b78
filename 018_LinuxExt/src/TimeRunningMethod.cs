namespace LinuxExt;

/// <summary>
/// How the system clock is kept: synchronised by NTP or free running.
/// </summary>
public enum TimeRunningMethod
{
    Unknown = 0,
    NTP,
    FreeRunning,
}
