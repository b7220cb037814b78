/*
 * Carries a device's time-sync method and its NTP server list, tagged with a SignalR public name.
 */
using System.Collections.Generic;
using SignalR.Attributes;

namespace AppService.TimeSettings;

[SignalRPublicName("internal.settings.time.ntp")]
public record DeviceTimeSettings()
{
    public InternalTypes.Device.DeviceTimeMethod Method { get; init; }

    public List<string> NtpServers { get; init; }

    /// <summary>
    /// Only Method decides this; NtpServers is not checked.
    /// </summary>
    public bool IsInitialized() => Method != InternalTypes.Device.DeviceTimeMethod.Unknown;
}
