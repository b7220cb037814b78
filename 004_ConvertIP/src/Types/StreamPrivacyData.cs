/*
 * Carries the encryption parameters of a stream as an immutable record whose ToString prints every
 * field on one line, with the byte arrays and the key id in hexadecimal.
 */
using System.Linq;

namespace ConvertIP.Types;

/// <summary>
/// Shape of InternalTypes.Streaming.StreamPrivacyData; AppService maps between the two by name.
/// Equality compares the byte arrays by reference.
/// </summary>
public record StreamPrivacyData
{
    public required bool IsActive { get; init; }
    public required string Protocol { get; init; }
    public required string Mode { get; init; }
    public required byte[] InitVector { get; init; }
    public required byte[] KeyGenerator { get; init; }
    public required uint KeyVersion { get; init; }
    public required ulong KeyId { get; init; }
    public required ushort PepFullRefreshId { get; init; }
    public required ushort PepShortRefreshId { get; init; }

    /// <summary>
    /// Each byte becomes two uppercase hex digits after a single 0x prefix: bytes 0x0A and 0xFF
    /// print as 0x0AFF, an empty array prints as 0x, and KeyId 255 prints as 0xFF.
    /// </summary>
    public override string ToString() =>
        $"{nameof(IsActive)} = {IsActive}, {nameof(Protocol)} = {Protocol}, {nameof(Mode)} = {Mode}, {nameof(InitVector)} = 0x{string.Join(string.Empty, InitVector.Select(k => $"{k:X2}"))}, {nameof(KeyGenerator)} = 0x{string.Join(string.Empty, KeyGenerator.Select(k => $"{k:X2}"))}, {nameof(KeyVersion)} = {KeyVersion}, {nameof(KeyId)} = 0x{KeyId:X}, {nameof(PepFullRefreshId)} = {PepFullRefreshId}, {nameof(PepShortRefreshId)} = {PepShortRefreshId}";
}
