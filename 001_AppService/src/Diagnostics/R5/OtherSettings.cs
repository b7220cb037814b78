/*
 * Groups several diagnostic settings into a sealed record whose properties are all required and
 * init-only, so each must be given at creation.
 */
using InternalTypes.Streaming;

namespace AppService.Diagnostics.R5;
public sealed record OtherSettings
{
    public required bool IsClientServerRole { get; init; }
    public required bool EnableTestSignal { get; init; }
    /// <summary>
    /// Typed by StreamType, which the using directive brings in.
    /// </summary>
    public required StreamType TestSignalMode { get; init; }
    public required bool EnableWatchdog { get; init; }
    /// <summary>
    /// These three values are doubles, unlike the boolean switches above.
    /// </summary>
    public required double TroubleshootingControl { get; init; }
    public required double DaisyChainingPosition { get; init; }
    public required double Reserved { get; init; }
}
