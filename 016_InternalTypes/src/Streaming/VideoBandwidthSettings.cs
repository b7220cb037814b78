/*
 * Holds a bandwidth level with required HD and UHD target bitrates in megabits per second, all set
 * at initialization.
 */
using SignalR.Attributes;

namespace InternalTypes.Streaming;

[SignalRPublicName("internal.settings.streaming.bandwidth")]
public record VideoBandwidthSettings()
{
    public required VideoBandwidthLevel Level { get; init; }
    public required int TargetBitrateHDInMbps { get; init; }
    public required int TargetBitrateUHDInMbps { get; init; }
}
