namespace AppService.USB;

/// <summary>
/// Key material that a receiver hands to the transmitter so both ends encrypt the USB link alike
/// (PskId is the KeyId of the REST forms, see UsbEncryptionDataExtensions).
/// </summary>
public record UsbEncryptionData
{
    public ulong PskId { get; init; }

    public ulong InitializationVector { get; init; }

    public byte[] KeyGen { get; init; } = Array.Empty<byte>();

    public uint KeyVersion { get; init; }
}
