/*
 * Record pairing a set-or-not flag with a ulong value per stream type.
 */
using InternalTypes.Streaming;
namespace AppService.Encryption;
public record EncryptionManagerData
{
    public bool IsDataSet { get; init; }

    public Dictionary<StreamType, ulong> EncryptByStreamType { get; init; } = new();
}
