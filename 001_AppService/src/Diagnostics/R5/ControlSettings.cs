/*
 * Holds the diagnostic control values as an immutable record; every property must be set when it
 * is created.
 */
namespace AppService.Diagnostics.R5;

public sealed record ControlSettings
{
	public required int DiagStreamIndex { get; init; }
	public required int DiagExpectedJitter { get; init; }
	public required bool PushIgmpReports { get; init; }
	public required PacketResolution CaptureRejectedPackets { get; init; }
}
