namespace ConvertIP.Types;

/// <summary>
/// Shape of InternalTypes.Streaming.StreamStatusBase; AppService maps between the two by name.
/// StreamType and Index must be given in every object initializer, including for derived records.
/// </summary>
public abstract record StreamStatusBase
{
    public required StreamType StreamType { get; init; }
    public required int Index { get; init; }
    public string? StreamLabel { get; init; } = null;
    public string? SdpUrl { get; init; } = null;
    public bool? IsEncrypted { get; init; }
    public StreamConnectionStatus StreamConnectionStatus { get; init; }
}

public record UsbStreamStatus : StreamStatusBase
{
    public bool? IsUsbLocal { get; init; } = null;
}
