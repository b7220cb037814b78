/*
 * Pairs a source Uuid with its connection state, which is null when unknown.
 */
using SignalR.Attributes;

namespace InternalTypes.Device;

[SignalRPublicName("internal.info.sources")]
public record DeviceConnectionInfo
{
    public bool? IsConnected { get; init; }
    public string Uuid { get; init; } = string.Empty;
}
