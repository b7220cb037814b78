/*
 * Holds one snapshot of streaming counters for a single stream index, with no behaviour beyond
 * what a sealed record supplies: value equality over all members, copying through with expressions
 * and a generated ToString.
 */
namespace ConvertIP.Types;

/// <summary>
/// Streaming counters of the R5 (shape of AppService.Diagnostics.R5.StreamingConfig, which
/// AppService maps from and to by name).
/// </summary>
public sealed record TelemetryInfo
{
    /// <summary>
    /// Every one of the twenty-two properties is required, so an object initializer that leaves any
    /// of them out does not compile.
    /// </summary>
    public required int StreamIndex { get; init; }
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
    public required bool IsFirstPacketOnPrimary { get; init; }
    public required int JitterValue { get; init; }
    public required bool IsMacPacketDetected { get; init; }
    public required bool IsUdpPacketDetected { get; init; }
    public required bool IsPTypePacketDetected { get; init; }
    /// <summary>
    /// The counters ending in 0 and 1 are separate int properties, so value equality compares each
    /// of them directly.
    /// </summary>
    public required int IgmpQueryCounter0 { get; init; }
    public required int IgmpQueryCounter1 { get; init; }
    public required int BitrateInInterface0 { get; init; }
    public required int BitrateInInterface1 { get; init; }
    public required int BitrateOutInterface0 { get; init; }
    public required int BitrateOutInterface1 { get; init; }
}
