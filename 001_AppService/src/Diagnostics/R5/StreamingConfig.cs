/*
 * Holds a fixed set of counters and flags for one stream, identified by StreamIndex. All
 * properties are required and init-only, so they cannot change once the record is built. Two
 * instances are equal only when every field matches.
 */
namespace AppService.Diagnostics.R5;
public sealed record StreamingConfig
{
    /// <summary>
    /// Nothing here limits the range of this index.
    /// </summary>
    public required int StreamIndex { get; init; }
    /// <summary>
    /// The Main and Sec counts are separate fields, so each is set on its own.
    /// </summary>
    public required int MissingPacketMain { get; init; }
    public required int MissingPacketSec { get; init; }
    public required int FecCorErr { get; init; }
    public required int Replay { get; init; }
    public required int Skip { get; init; }
    public required int FrameErr { get; init; }
    public required int FirstPacketToNextFrame { get; init; }
    public required int FirstPacketToLastPacket { get; init; }
    public required int FirstPacketVsRedundancy { get; init; }
    public required int FirstPacketWdmaVsVout { get; init; }
    /// <summary>
    /// This is a flag, while the other FirstPacket fields are integers.
    /// </summary>
    public required bool IsFirstPacketOnPrimary { get; init; }
    public required int JitterValue { get; init; }
    public required bool IsMacPacketDetected { get; init; }
    public required bool IsUdpPacketDetected { get; init; }
    public required bool IsPTypePacketDetected { get; init; }
    /// <summary>
    /// Fields ending in 0 and 1 come in pairs with one property each, so adding a third entry means
    /// adding more properties.
    /// </summary>
    public required int IgmpQueryCounter0 { get; init; }
    public required int IgmpQueryCounter1 { get; init; }
    public required int BitrateInInterface0 { get; init; }
    public required int BitrateInInterface1 { get; init; }
    public required int BitrateOutInterface0 { get; init; }
    public required int BitrateOutInterface1 { get; init; }
}
