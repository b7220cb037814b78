/*
 * Holds PSK bytes by numeric id, with default ids for USB, audio and video, and can reset to
 * defaults or set keys.
 */
using InternalTypes.Device;

namespace AppService.Encryption;

public interface IEncryptionProvider
{
    UInt64 DefaultUsbPskId { get; }

    UInt64 DefaultAudioPskId { get; }

    UInt64 DefaultVideoPskId { get; }

    OperationOutcome ResetToDefaultPsks();

    OperationOutcome SetPsk(Dictionary<String, String> pskByIds);

    Dictionary<UInt64, Byte[]> GetAllPsks();

    /// <summary>
    /// When this returns true, pskBytes is not null.
    /// </summary>
    Boolean TryGetPsk(UInt64 pskId, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out Byte[]? pskBytes);
}
