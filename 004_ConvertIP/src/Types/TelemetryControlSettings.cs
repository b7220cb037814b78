namespace ConvertIP.Types;

/// <summary>
/// Diagnostics control settings of the R5 (shape of AppService.Diagnostics.R5.ControlSettings,
/// which AppService maps from and to by name).
/// </summary>
public sealed record TelemetryControlSettings
{
    public required int DiagStreamIndex { get; init; }
    public required int DiagExpectedJitter { get; init; }
    public required bool PushIgmpReports { get; init; }
    public required PacketResolution CaptureRejectedPackets { get; init; }
}
