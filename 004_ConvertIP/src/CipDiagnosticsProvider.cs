/*
 * Converts diagnostic settings between the managed DiagnosticDataCollection model and the native
 * Cip_DiagnosticsConfig struct, and stores them through an INativePersister tied to the file name
 * "diagnostics-config.bin". The constructor builds a native config from a freshly constructed
 * collection and passes it to the persister with that file name. Reads call Load and convert
 * native to managed with GetCipConfigsFromNativeMethod. Writes go the other way with
 * CipConfigToNativeMethods and then Save. The persister is the only state that reads and writes
 * share, so both go through the same file.
 */
using ConvertIP.NativeMethods;

using Microsoft.Extensions.Logging;

using System.Diagnostics.CodeAnalysis;

namespace ConvertIP;

/// <summary>
/// Cip Diagnostics Provider
/// </summary>
/// <inheritdoc cref="ICipDiagnosticsProvider" />
public class CipDiagnosticsProvider : ICipDiagnosticsProvider
{
    private readonly ILogger logger;
    /// <summary>
    /// Created once in the constructor and used by both TryReadDiagnosticSettings and
    /// WriteAllDiagnosticSettings, so they load and save the same struct type under the same file
    /// name.
    /// </summary>
    private readonly INativePersister<NativeMethods.NativeMethods.Cip_DiagnosticsConfig> persister;

    /// <summary>
    /// Initializes a new instance of the <see cref="CipDiagnosticsProvider"/> class.
    /// </summary>
    /// <param name="loggerFactory">Supplies the factory used to create the loggers</param>
    public CipDiagnosticsProvider(ILoggerFactory loggerFactory)
    {
        this.logger = loggerFactory.CreateLogger<CipDiagnosticsProvider>();
        // The initial value goes through the same conversion that writes use, so its arrays are
        // allocated the same way: eleven service slots and two IGMP counters.
        NativeMethods.NativeMethods.Cip_DiagnosticsConfig nativeDiagnosticsConfig = CipConfigToNativeMethods(GetInitialConfig());
        this.persister = new NativePersister<NativeMethods.NativeMethods.Cip_DiagnosticsConfig>(loggerFactory, "diagnostics-config.bin", nativeDiagnosticsConfig);
    }

    /// <inheritdoc/>
    public bool TryReadDiagnosticSettings([NotNullWhen(true)] out Types.DiagnosticDataCollection? settings)
    {
        // Load reports success through its return value. The out struct is converted only when
        // Load returns true.
        if (this.persister.Load(out NativeMethods.NativeMethods.Cip_DiagnosticsConfig nativeConfig))
        {
            settings = GetCipConfigsFromNativeMethod(nativeConfig);
            return true;
        }

        // A failed load yields null with false, which keeps the NotNullWhen(true) contract that
        // callers rely on to skip null checks after a true result.
        settings = null;
        return false;
    }

    /// <inheritdoc/>
    public bool WriteAllDiagnosticSettings(Types.DiagnosticDataCollection diagnostics)
    {
        // Conversion runs before Save and can throw (for example with more than 11 services); that
        // case is logged and reported as a failed write.
        NativeMethods.NativeMethods.Cip_DiagnosticsConfig nativeConfig;
        // Only IndexOutOfRangeException is caught. Any other exception thrown during conversion
        // reaches the caller instead of becoming a false return.
        try
        {
            nativeConfig = CipConfigToNativeMethods(diagnostics);
        }
        catch (IndexOutOfRangeException ex)
        {
            this.logger.LogError(ex, "Error converting diagnostic settings to R5 native method structs.");
            return false;
        }

        // Nothing is saved unless conversion succeeded. The Save result decides whether the method
        // reports success.
        if (this.persister.Save(nativeConfig))
        {
            this.logger.LogInformation("Successfully wrote diagnostic settings for R5.");
            return true;
        }

        // A failed Save is logged and reported as false, with no retry.
        this.logger.LogError("Error converting diagnostic settings to R5 native method structs.");
        return false;
    }

    /// <summary>
    /// Returns a collection with whatever defaults its constructor gives. The constructor passes
    /// its native conversion to the persister.
    /// </summary>
    private static Types.DiagnosticDataCollection GetInitialConfig()
    {
        return new Types.DiagnosticDataCollection();
    }

    /// <summary>
    /// Copies each native sub-struct into a new managed object. Enum fields are converted with
    /// plain numeric casts, so a native value with no matching managed member comes through as an
    /// unnamed enum value rather than failing.
    /// </summary>
    private static Types.DiagnosticDataCollection GetCipConfigsFromNativeMethod(NativeMethods.NativeMethods.Cip_DiagnosticsConfig nativeConfigs)
    {
        // The registry API server and the service array are taken from the device status. String
        // fields are read from the szValue of each String256 wrapper.
        NativeMethods.NativeMethods.Cip_NmosServerApiConfig apiServer = nativeConfigs.m_oDeviceStatus.m_oRegisterApiServer;
        NativeMethods.NativeMethods.Cip_ServiceStatus[] nativeServiceStatus = nativeConfigs.m_oDeviceStatus.m_aoServicesStatus;
        Types.ServerStatus nativeRegistryServerStatus = new()
        {
            Name = apiServer.m_oName.szValue,
            Host = apiServer.m_oHost.szValue,
            IsIPv6 = apiServer.m_bIsIPv6,
            Port = apiServer.m_uiPort,
            IsSecured = apiServer.m_bIsSecured,
            SelectPrivateKey = (Types.SelectPrivateKey)apiServer.m_eSelectPrivateKey,
            IsClientServerRole = apiServer.m_bIsClientServerRole,
            Priority = 0, // Native method does not have a priority field
        };

        // Every element of the native service array becomes a ServiceStatus, whether or not it was
        // filled on write. A config written by CipConfigToNativeMethods therefore reads back with
        // one entry per allocated slot, not per original service.
        List<Types.ServiceStatus> serviceStatuses = [];
        int count = 0;
        foreach (NativeMethods.NativeMethods.Cip_ServiceStatus nativeServiceStatusItem in nativeServiceStatus)
        {
            serviceStatuses.Add(new Types.ServiceStatus()
            {
                Id = count, // Native method does not have an id field
                Timestamp = (long)nativeServiceStatusItem.m_uiTimestamp,
                Service = (Types.ServiceType)nativeServiceStatusItem.m_eService,
                Code = (int)nativeServiceStatusItem.m_eMessage,
                Param0 = (int)nativeServiceStatusItem.m_uiParam0,
                Param1 = (int)nativeServiceStatusItem.m_uiParam1,
                ParamStr = nativeServiceStatusItem.m_pszStrParam.szValue,
                Description = nativeServiceStatusItem.m_pszDstMessage.szValue
            });
        }

        // The uint-to-int casts here and below wrap under the default unchecked arithmetic. For
        // example, a native 4294967295 reads back as -1.
        Types.DiagnosticStatus deviceStatus = new()
        {
            IsNmosResourcesRegistered = nativeConfigs.m_oDeviceStatus.m_bIsNmosResourcesRegistered,
            Reserved = (int)nativeConfigs.m_oDeviceStatus.m_uiReserved,
            RegistryServer = nativeRegistryServerStatus,
            ServicesStatus = serviceStatuses
        };

        // m_auiIgmpQueryCounter is indexed at 0 and 1, so the loaded array must hold at least two
        // elements. Writes always allocate exactly two.
        Types.TelemetryInfo deviceTelemetryInfo = new()
        {
            StreamIndex = (int)nativeConfigs.m_osInfo.m_uiStreamIndex,
            MissingPacketMain = (int)nativeConfigs.m_osInfo.m_uiMissingPacketMain,
            MissingPacketSec = (int)nativeConfigs.m_osInfo.m_uiMissingPacketSec,
            FecCorErr = (int)nativeConfigs.m_osInfo.m_uiFecCorErr,
            Replay = (int)nativeConfigs.m_osInfo.m_uiReplay,
            Skip = (int)nativeConfigs.m_osInfo.m_uiSkip,
            FrameErr = (int)nativeConfigs.m_osInfo.m_uiFrameErr,
            FirstPacketToNextFrame = (int)nativeConfigs.m_osInfo.m_uiFirstPacketToNextFrame,
            FirstPacketToLastPacket = (int)nativeConfigs.m_osInfo.m_uiFirstPacketToLastPacket,
            FirstPacketVsRedundancy = (int)nativeConfigs.m_osInfo.m_uiFirstPacketVsRedundancy,
            FirstPacketWdmaVsVout = (int)nativeConfigs.m_osInfo.m_uiFirstPacketWdmaVsVout,
            IsFirstPacketOnPrimary = nativeConfigs.m_osInfo.m_bFirstPacketOnPrimary,
            JitterValue = (int)nativeConfigs.m_osInfo.m_uiJitterValue,
            IsMacPacketDetected = nativeConfigs.m_osInfo.m_bPktDetectedMac,
            IsUdpPacketDetected = nativeConfigs.m_osInfo.m_bPktDetectedUdp,
            IsPTypePacketDetected = nativeConfigs.m_osInfo.m_bPktDetectedPType,
            IgmpQueryCounter0 = (int)nativeConfigs.m_osInfo.m_auiIgmpQueryCounter[0],
            IgmpQueryCounter1 = (int)nativeConfigs.m_osInfo.m_auiIgmpQueryCounter[1],
            BitrateInInterface0 = (int)nativeConfigs.m_osInfo.m_uiBitrateInInterface0,
            BitrateInInterface1 = (int)nativeConfigs.m_osInfo.m_uiBitrateInInterface1,
            BitrateOutInterface0 = (int)nativeConfigs.m_osInfo.m_uiBitrateOutInterface0,
            BitrateOutInterface1 = (int)nativeConfigs.m_osInfo.m_uiBitrateOutInterface1
        };

        // The native reserved field is not read back. Reserved is always 0.0 after a read,
        // whatever was written.
        Types.OtherSettings deviceOtherSettings = new()
        {
            IsClientServerRole = nativeConfigs.m_oOther.m_bIsClientServerRole,
            EnableTestSignal = nativeConfigs.m_oOther.m_bIsTestSignalEnabled,
            TestSignalMode = (Types.StreamType)nativeConfigs.m_oOther.m_eTestSignalMode,
            EnableWatchdog = nativeConfigs.m_oOther.m_bIsWatchdogEnabled,
            TroubleshootingControl = nativeConfigs.m_oOther.m_uiTroubleshootingControl,
            DaisyChainingPosition = nativeConfigs.m_oOther.m_uiHubPosition,
            Reserved = 0.0,
        };

        // Stream index and expected jitter use the same wrapping int casts as the telemetry
        // counters.
        Types.TelemetryControlSettings telemetryControlSettings = new()
        {
            DiagStreamIndex = (int)nativeConfigs.m_oTelemetryControl.m_uiDiagStreamIndex,
            DiagExpectedJitter = (int)nativeConfigs.m_oTelemetryControl.m_uiDiagExpectedJitter,
            // The native values start at 0 (disabled), the managed ones at 1, as CipConfigToNativeMethods maps them.
            CaptureRejectedPackets = (Types.PacketResolution)(nativeConfigs.m_oTelemetryControl.m_eCaptureRejectedPackets + 1),
            PushIgmpReports = nativeConfigs.m_oTelemetryControl.m_bPushIGMPReports
        };

        // RegistryServer and ServicesStatus are always set here, so a collection produced by a
        // read is never null in those members.
        return new Types.DiagnosticDataCollection()
        {
            R5DiagnosticControlSettings = telemetryControlSettings,
            R5StreamingConfig = deviceTelemetryInfo,
            DeviceStatus = deviceStatus,
            OtherSettings = deviceOtherSettings,
        };
    }

    /// <summary>
    /// Builds each native sub-struct separately and assigns all four into the result at the end.
    /// Every managed sub-object read here, other than RegistryServer and ServicesStatus, is
    /// dereferenced without a null check.
    /// </summary>
    private static NativeMethods.NativeMethods.Cip_DiagnosticsConfig CipConfigToNativeMethods(Types.DiagnosticDataCollection cipConfigs)
    {
        NativeMethods.NativeMethods.Cip_DiagnosticsConfig cipDiagConfigs = new();

        NativeMethods.NativeMethods.Cip_TelemetryControl cipDiagnosticSettings = new();
        // Maps the four named PacketResolution members to their native counterparts. Any other
        // value, such as an out-of-range cast, is stored as disabled.
        NativeMethods.NativeMethods.Cip_CaptureRejectPackets cipCaptureRejectedPackets = cipConfigs.R5DiagnosticControlSettings.CaptureRejectedPackets switch
        {
            Types.PacketResolution.Disabled => NativeMethods.NativeMethods.Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_DISABLED,
            Types.PacketResolution.Low => NativeMethods.NativeMethods.Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_LOW,
            Types.PacketResolution.Medium => NativeMethods.NativeMethods.Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_MEDIUM,
            Types.PacketResolution.High => NativeMethods.NativeMethods.Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_HIGH,
            _ => NativeMethods.NativeMethods.Cip_CaptureRejectPackets.CAPTURE_REJECTED_PACKETS_DISABLED
        };

        // The int-to-uint casts in this method wrap negative values. For example, -1 becomes
        // 4294967295.
        cipDiagnosticSettings.m_uiDiagStreamIndex = (uint)cipConfigs.R5DiagnosticControlSettings.DiagStreamIndex;
        cipDiagnosticSettings.m_uiDiagExpectedJitter = (uint)cipConfigs.R5DiagnosticControlSettings.DiagExpectedJitter;
        cipDiagnosticSettings.m_eCaptureRejectedPackets = cipCaptureRejectedPackets;
        cipDiagnosticSettings.m_bPushIGMPReports = cipConfigs.R5DiagnosticControlSettings.PushIgmpReports;

        // The default struct holds a null counter array. It must be allocated before the two
        // indexed assignments below, or they would throw NullReferenceException.
        NativeMethods.NativeMethods.Cip_TelemetryInfo nativeTelemetryInfo = default;
        nativeTelemetryInfo.m_auiIgmpQueryCounter = [0, 0];

        nativeTelemetryInfo.m_uiStreamIndex = (uint)cipConfigs.R5StreamingConfig.StreamIndex;
        nativeTelemetryInfo.m_uiMissingPacketMain = (uint)cipConfigs.R5StreamingConfig.MissingPacketMain;
        nativeTelemetryInfo.m_uiMissingPacketSec = (uint)cipConfigs.R5StreamingConfig.MissingPacketSec;
        nativeTelemetryInfo.m_uiFecCorErr = (uint)cipConfigs.R5StreamingConfig.FecCorErr;
        nativeTelemetryInfo.m_uiReplay = (uint)cipConfigs.R5StreamingConfig.Replay;
        nativeTelemetryInfo.m_uiSkip = (uint)cipConfigs.R5StreamingConfig.Skip;
        nativeTelemetryInfo.m_uiFrameErr = (uint)cipConfigs.R5StreamingConfig.FrameErr;
        nativeTelemetryInfo.m_uiFirstPacketToNextFrame = (uint)cipConfigs.R5StreamingConfig.FirstPacketToNextFrame;
        nativeTelemetryInfo.m_uiFirstPacketToLastPacket = (uint)cipConfigs.R5StreamingConfig.FirstPacketToLastPacket;
        nativeTelemetryInfo.m_uiFirstPacketVsRedundancy = (uint)cipConfigs.R5StreamingConfig.FirstPacketVsRedundancy;
        nativeTelemetryInfo.m_uiFirstPacketWdmaVsVout = (uint)cipConfigs.R5StreamingConfig.FirstPacketWdmaVsVout;
        nativeTelemetryInfo.m_bFirstPacketOnPrimary = cipConfigs.R5StreamingConfig.IsFirstPacketOnPrimary;
        nativeTelemetryInfo.m_uiJitterValue = (uint)cipConfigs.R5StreamingConfig.JitterValue;
        nativeTelemetryInfo.m_bPktDetectedMac = cipConfigs.R5StreamingConfig.IsMacPacketDetected;
        nativeTelemetryInfo.m_bPktDetectedUdp = cipConfigs.R5StreamingConfig.IsUdpPacketDetected;
        nativeTelemetryInfo.m_bPktDetectedPType = cipConfigs.R5StreamingConfig.IsPTypePacketDetected;
        nativeTelemetryInfo.m_auiIgmpQueryCounter[0] = (uint)cipConfigs.R5StreamingConfig.IgmpQueryCounter0;
        nativeTelemetryInfo.m_auiIgmpQueryCounter[1] = (uint)cipConfigs.R5StreamingConfig.IgmpQueryCounter1;
        nativeTelemetryInfo.m_uiBitrateInInterface0 = (uint)cipConfigs.R5StreamingConfig.BitrateInInterface0;
        nativeTelemetryInfo.m_uiBitrateInInterface1 = (uint)cipConfigs.R5StreamingConfig.BitrateInInterface1;
        nativeTelemetryInfo.m_uiBitrateOutInterface0 = (uint)cipConfigs.R5StreamingConfig.BitrateOutInterface0;
        nativeTelemetryInfo.m_uiBitrateOutInterface1 = (uint)cipConfigs.R5StreamingConfig.BitrateOutInterface1;

        NativeMethods.NativeMethods.Cip_DeviceStatus cipDeviceStatus = default;
        // The array is always eleven slots long. Slots not filled from ServicesStatus stay at
        // their default value.
        cipDeviceStatus.m_aoServicesStatus = new NativeMethods.NativeMethods.Cip_ServiceStatus[11];
        cipDeviceStatus.m_uiReserved = (uint)cipConfigs.DeviceStatus.Reserved;
        cipDeviceStatus.m_bIsNmosResourcesRegistered = cipConfigs.DeviceStatus.IsNmosResourcesRegistered;

        // A null RegistryServer leaves every register-server field at its default. Null Name or
        // Host become empty strings so the String256 wrappers never carry null from here.
        if (cipConfigs.DeviceStatus.RegistryServer != null)
        {
            cipDeviceStatus.m_oRegisterApiServer.m_oName = new NativeMethods.NativeMethods.String256() { szValue = cipConfigs.DeviceStatus.RegistryServer.Name ?? string.Empty };
            cipDeviceStatus.m_oRegisterApiServer.m_oHost = new NativeMethods.NativeMethods.String256() { szValue = cipConfigs.DeviceStatus.RegistryServer.Host ?? string.Empty };
            cipDeviceStatus.m_oRegisterApiServer.m_bIsIPv6 = cipConfigs.DeviceStatus.RegistryServer.IsIPv6;
            // The cast to ushort keeps only the low 16 bits. For example, a port of 70000 is
            // stored as 70000 - 65536 = 4464.
            cipDeviceStatus.m_oRegisterApiServer.m_uiPort = (ushort)cipConfigs.DeviceStatus.RegistryServer.Port;
            cipDeviceStatus.m_oRegisterApiServer.m_bIsSecured = cipConfigs.DeviceStatus.RegistryServer.IsSecured;
            cipDeviceStatus.m_oRegisterApiServer.m_eSelectPrivateKey = (NativeMethods.NativeMethods.Cip_SelectCertificate)cipConfigs.DeviceStatus.RegistryServer.SelectPrivateKey;
            cipDeviceStatus.m_oRegisterApiServer.m_bIsClientServerRole = cipConfigs.DeviceStatus.RegistryServer.IsClientServerRole;
        }

        // With a null ServicesStatus, all eleven slots stay default. Otherwise items fill slots in
        // enumeration order starting at 0.
        if (cipConfigs.DeviceStatus.ServicesStatus != null)
        {
            int index = 0;
            foreach (Types.ServiceStatus serviceStatusItem in cipConfigs.DeviceStatus.ServicesStatus)
            {
                // Null ParamStr and Description are stored as empty strings, as with the server
                // name and host.
                cipDeviceStatus.m_aoServicesStatus[index++] = new NativeMethods.NativeMethods.Cip_ServiceStatus
                {
                    m_uiTimestamp = (ulong)serviceStatusItem.Timestamp,
                    m_eService = (NativeMethods.NativeMethods.Cip_ServiceStatusType)serviceStatusItem.Service,
                    m_eMessage = (NativeMethods.NativeMethods.Cip_ServiceStatusMessage)serviceStatusItem.Code,
                    m_uiParam0 = (uint)serviceStatusItem.Param0,
                    m_uiParam1 = (uint)serviceStatusItem.Param1,
                    m_pszStrParam = new NativeMethods.NativeMethods.String256()
                    {
                        szValue = serviceStatusItem.ParamStr ?? string.Empty,
                    },
                    m_pszDstMessage = new NativeMethods.NativeMethods.String256()
                    {
                        szValue = serviceStatusItem.Description ?? string.Empty,
                    },
                };
            }
        }

        // The struct starts at default, so each boolean below begins false. OR-ing with the
        // managed flag therefore stores exactly that flag.
        NativeMethods.NativeMethods.Cip_Other cipOtherSettings = default;
        cipOtherSettings.m_bIsClientServerRole |= cipConfigs.OtherSettings.IsClientServerRole;
        cipOtherSettings.m_bIsTestSignalEnabled |= cipConfigs.OtherSettings.EnableTestSignal;
        cipOtherSettings.m_eTestSignalMode = (NativeMethods.NativeMethods.Cip_TestSignalMode)cipConfigs.OtherSettings.TestSignalMode;
        cipOtherSettings.m_bIsWatchdogEnabled |= cipConfigs.OtherSettings.EnableWatchdog;
        cipOtherSettings.m_uiTroubleshootingControl = (uint)cipConfigs.OtherSettings.TroubleshootingControl;
        cipOtherSettings.m_uiHubPosition = (uint)cipConfigs.OtherSettings.DaisyChainingPosition;
        // A double-to-uint cast drops the fractional part. For example, 2.7 becomes 2.
        cipOtherSettings.m_uiReserved = (uint)cipConfigs.OtherSettings.Reserved;
        cipOtherSettings.m_uiTroubleshootingControl = (uint)cipConfigs.OtherSettings.TroubleshootingControl;

        // The four sub-structs are copied into the result only after all are built. The only step
        // that can throw partway is the service loop, which leaves nothing half-assigned in the
        // returned value.
        cipDiagConfigs.m_oTelemetryControl = cipDiagnosticSettings;
        cipDiagConfigs.m_osInfo = nativeTelemetryInfo;
        cipDiagConfigs.m_oDeviceStatus = cipDeviceStatus;
        cipDiagConfigs.m_oOther = cipOtherSettings;

        return cipDiagConfigs;
    }
}
