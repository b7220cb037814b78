using LinuxExt;

namespace AppService.TimeSettings;

/// <summary>
/// How the device keeps its time and whether NTP is in sync
/// (AppService.Controllers.TimeKeepingStatus is the REST form).
/// </summary>
public record DeviceTimeStatus
{
    public TimeRunningMethod Method { get; init; }

    public DateTime CurrentTime { get; init; }

    public string? NtpServerInUse { get; init; }

    public bool IsNtpSyncAchieved { get; init; }
}
