/*
 * Builds an immutable snapshot of R5 diagnostic data made of four required sections. The
 * parameterless constructor fills every section with default values, so a caller gets a complete
 * object without an initializer. Callers can still replace any section through an object
 * initializer or a `with` expression, since each section is init-only.
 */
using AppService.Diagnostics.R5;
using InternalTypes.Streaming;
using System.Diagnostics.CodeAnalysis;

namespace AppService.Diagnostics;

public sealed record DiagnosticR5Data
{
	/// <summary>
	/// This attribute stops the compiler from checking that required members are set, so a required
	/// property added later but not assigned here would be left unset silently.
	/// </summary>
	[SetsRequiredMembers]
	public DiagnosticR5Data()
	{
		// Only CaptureRejectedPackets gets a named enum value; the other fields use their type
		// defaults.
		R5DiagnosticControlSettings = new ControlSettings
		{
			CaptureRejectedPackets = PacketResolution.Disabled,
			DiagExpectedJitter = default,
			DiagStreamIndex = default,
			PushIgmpReports = default,
		};

		R5StreamingConfig = new StreamingConfig
		{
			IsFirstPacketOnPrimary = default,
			FirstPacketToNextFrame = default,
			FirstPacketToLastPacket = default,
			FirstPacketVsRedundancy = default,
			FirstPacketWdmaVsVout = default,
			IsMacPacketDetected = default,
			IsPTypePacketDetected = default,
			IsUdpPacketDetected = default,
			JitterValue = default,
			StreamIndex = default,
			MissingPacketMain = default,
			MissingPacketSec = default,
			FecCorErr = default,
			Replay = default,
			Skip = default,
			FrameErr = default,
			IgmpQueryCounter0 = default,
			IgmpQueryCounter1 = default,
			BitrateInInterface0 = default,
			BitrateInInterface1 = default,
			BitrateOutInterface0 = default,
			BitrateOutInterface1 = default
		};

		DeviceStatus = new DeviceStatus
		{
			IsNmosResourcesRegistered = default,
			Reserved = default,
			RegistryServer = default,
			ServicesStatus = default
		};


		// TestSignalMode is set to StreamType.Video instead of the enum's default value.
		OtherSettings = new OtherSettings
		{
			IsClientServerRole = default,
			EnableTestSignal = default,
			TestSignalMode = StreamType.Video,
			EnableWatchdog = default,
			TroubleshootingControl = default,
			DaisyChainingPosition = default,
			Reserved = default,
		};
	}

	public required ControlSettings R5DiagnosticControlSettings { get; init; }
	public required StreamingConfig R5StreamingConfig { get; init; }
	public required DeviceStatus DeviceStatus { get; init; }
	public required OtherSettings OtherSettings { get; init; }
}
