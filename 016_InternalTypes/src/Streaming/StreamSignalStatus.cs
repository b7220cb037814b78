/*
 * Declares status fields shared by stream records, with type and index required; the USB variant
 * adds a nullable local flag.
 */
using SignalR.Attributes;

namespace InternalTypes.Streaming;

[SignalRPublicName("internal.status.base.stream")]
public abstract record StreamStatusBase
{
    public required StreamType StreamType { get; init; }
    public required int Index { get; init; }
    public string? StreamLabel { get; init; } = null;
    public string? SdpUrl { get; init; } = null;
    public bool? IsEncrypted { get; init; }
    /// <summary>
    /// This is not required, so it takes the enum's default value when unset.
    /// </summary>
    public StreamConnectionStatus StreamConnectionStatus { get; init; }
}

public record UsbStreamStatus : StreamStatusBase 
{
    public bool? IsUsbLocal { get; init; } = null;
}
