/*
 * Supplies fixed sample values for the four diagnostic objects that DiagnosticR5Manager reads,
 * writes and exposes: control settings, streaming data, device status and the remaining settings.
 * Each one is a public static readonly field, so every test that reads it gets the same instance
 * rather than a fresh copy. The values follow the manager's paths: ControlSettings and
 * OtherSettings match what SetR5DiagnosticControlSettingsAsync and SetDiagnosticOtherSettingsAsync
 * take, StreamingConfig matches the field-by-field copy in ProcessUpdateDataConfig, and
 * DeviceStatus matches the record that ProcessUpdateDeviceStatus builds from the mapped registry
 * server and service list.
 */
using AppService.Diagnostics.R5;
using InternalTypes.Diagnostics;
using InternalTypes.Streaming;

namespace AppService.Diagnostics.Tests;

/// <summary>
///     Contains test data used for various unit testing classes.
/// </summary>
public class DiagnosticR5TestData
{
    /// <summary>
    ///     Telemetry control settings used for unit testing.
    /// </summary>
    public static readonly ControlSettings R5DiagnosticControlSettings = new()
    {
        DiagStreamIndex = 1,
        DiagExpectedJitter = 2,
        PushIgmpReports = true,
        CaptureRejectedPackets = PacketResolution.High
    };

    /// <summary>
    ///     Streaming config used for unit testing.
    /// </summary>
    public static readonly StreamingConfig R5DiagnosticData = new()
    {
        StreamIndex = 1,
        MissingPacketMain = 10,
        MissingPacketSec = 6,
        FecCorErr = 11,
        Replay = 2,
        Skip = 1,
        FrameErr = 0,
        FirstPacketToNextFrame = 5,
        FirstPacketToLastPacket = 10,
        FirstPacketVsRedundancy = 99,
        FirstPacketWdmaVsVout = 85,
        IsFirstPacketOnPrimary = true,
        JitterValue = 30,
        IsMacPacketDetected = true,
        IsUdpPacketDetected = true,
        IsPTypePacketDetected = true,
        IgmpQueryCounter0 = 43,
        IgmpQueryCounter1 = 57,
        BitrateInInterface0 = 32,
        BitrateInInterface1 = 54,
        BitrateOutInterface1 = 79,
        BitrateOutInterface0 = 11
    };

    /// <summary>
    ///     Device status Control used for unit testing.
    /// </summary>
    public static readonly DeviceStatus DeviceStatus = new()
    {
        IsNmosResourcesRegistered = true,
        Reserved = 76,
        RegistryServer = new ServerStatus
        {
            Name = "test",
            Host = "localhost",
            IsIPv6 = true,
            Port = 1,
            IsSecured = true,
            SelectPrivateKey = SelectPrivateKey.ServerCloudAuthPrivateKey0,
            IsClientServerRole = true,
            Priority = 1
        },
        ServicesStatus =
        [
            new ServiceStatus
            {
                // The three service entries carry distinct Id values in ascending order (1, 2, 3).
                // ProcessUpdateDeviceStatus appends each mapped service in turn, so a test can
                // check that the mapped list keeps the source order. In the third entry Timestamp,
                // Code, Param0 and Param1 are zero and ParamStr is empty, so only Id, Service and
                // Description carry values.
                Id = 1,
                Timestamp = 121212,
                Service = ServiceType.ServiceWidevineAuth,
                Code = 1,
                Param0 = 2,
                Param1 = 3,
                ParamStr = "Time Date",
                Description = "First Service Status test"
            },
            new ServiceStatus
            {
                Id = 2,
                Timestamp = 4002,
                Service = ServiceType.NmosServer,
                Code = 2,
                Param0 = 3,
                Param1 = 5,
                ParamStr = "Add Update",
                Description = "Second Service Status test"
            },
            new ServiceStatus
            {
                Id = 3,
                Timestamp = 0,
                Service = ServiceType.ServiceWsapiSettings,
                Code = 0,
                Param0 = 0,
                Param1 = 0,
                ParamStr = string.Empty,
                Description = "Empty Status test"
            }
        ]
    };

    /// <summary>
    ///     Diagnostic other settings used for unit testing.
    /// </summary>
    public static readonly OtherSettings OtherSettings = new()
    {
        IsClientServerRole = true,
        EnableTestSignal = true,
        TestSignalMode = StreamType.Type3gSdi,
        EnableWatchdog = true,
        TroubleshootingControl = 2.5,
        DaisyChainingPosition = 10,
        Reserved = 32.76
    };
}
