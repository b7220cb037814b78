using InternalTypes.Device;
using InternalTypes.Network;

namespace AppService.TimeSettings;

/// <summary>
/// PTP clock settings pushed to the R5 (AppService.Controllers.PtpSettings is their REST form, which
/// has no InternetProtocol).
/// </summary>
public record PtpSettings
{
    /// <summary>
    /// Settings used when none are stored: follower in domain 127 over IPv4, intervals inside the
    /// ranges that the time settings manager accepts, automatic priorities.
    /// </summary>
    public static PtpSettings Default { get; } = new()
    {
        Mode = PtpMode.Follower,
        InternetProtocol = IpConfiguration.IPv4,
        Domain = 127,
        LogSyncInterval = -3,
        LogAnnounceInterval = 1,
        LogDelayReqInterval = 0,
        IsDelayReqEnabled = true,
        Priority1 = 128,
        Priority1Mode = PtpPriorityMode.Automatic,
        Priority2 = 128,
        Priority2Mode = PtpPriorityMode.Automatic,
    };

    /// <summary>
    /// Nothing set (all members at their default value).
    /// </summary>
    public static PtpSettings Empty { get; } = new();

    public PtpMode Mode { get; init; }

    public IpConfiguration InternetProtocol { get; init; }

    public int Domain { get; init; }

    public int LogSyncInterval { get; init; }

    public int LogAnnounceInterval { get; init; }

    public int LogDelayReqInterval { get; init; }

    public bool IsDelayReqEnabled { get; init; }

    public int Priority1 { get; init; }

    public PtpPriorityMode Priority1Mode { get; init; }

    public int Priority2 { get; init; }

    public PtpPriorityMode Priority2Mode { get; init; }
}
