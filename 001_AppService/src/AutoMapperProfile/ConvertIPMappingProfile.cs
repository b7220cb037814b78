/*
 * Registers two-way AutoMapper maps between ConvertIP library types and the internal network,
 * streaming, signal, video-settings, device and diagnostics types. It also traces how long its own
 * construction takes. Each pair is declared with LogCreateMap for library-to-internal and
 * LogReverseMap for the way back. The enum pairs that need explicit name or value matching get
 * ConvertUsingEnumMapping between those two calls. The profile holds no state after construction;
 * everything it does is registering map definitions with AutoMapper through its base Profile.
 */
using ConvertIPLibTypes = ConvertIP.Types;
using InternalTypesDevice = InternalTypes.Device;
using InternalTypesNetwork = InternalTypes.Network;
using InternalTypesStreaming = InternalTypes.Streaming;
using InternalTypesSignal = InternalTypes.Signal;
using InternalTypesVideoSettings = InternalTypes.VideoSettings;
using InternalTypesDiagnostics = InternalTypes.Diagnostics;
using AutoMapper;
using AutoMapper.Extensions.EnumMapping;
using System.Diagnostics;

namespace AppService.AutoMapperProfile;

/// <summary>
/// A pair that is missing here in either direction fails only when a Map call asks for it, not when
/// the profile is constructed. Every new library type that crosses into internal code therefore
/// needs both its create and reverse registration. Registration order inside the constructor does
/// not matter to AutoMapper, because member maps between registered pairs are resolved when the
/// whole configuration is built, not while this constructor runs.
/// </summary>
public class ConvertIPMappingProfile : Profile
{
    /// <summary>
    /// VideoCodec maps enum members by numeric value, so the two enums must keep matching numbers.
    /// AudioIndex, StreamConnectionStatus, SelectPrivateKey and ServiceType map by name, so their
    /// members must keep matching names (the internal ones hold members the library lacks). The
    /// other enums use the default mapping. Adding a type means adding its own create/reverse pair. The diagnostics
    /// pairs map to differently named types, so they will not be found by name.
    /// </summary>
    public ConvertIPMappingProfile()
    {
        // The stopwatch starts before the opening trace, so the reported time covers that trace
        // call as well as every map registration that follows.
        Stopwatch stopwatch = Stopwatch.StartNew();
        // Logger is read through the null-conditional operator, so when no logger has been
        // assigned before the profile is constructed, both traces are skipped and registration
        // still runs unchanged. Nothing else in the constructor depends on the logger.
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName}...", nameof(ConvertIPMappingProfile));

        //Network
        this
        .LogCreateMap<ConvertIPLibTypes.IgmpControl, InternalTypesNetwork.IgmpControl>()
        .LogReverseMap<ConvertIPLibTypes.IgmpControl, InternalTypesNetwork.IgmpControl>();
        //Streaming StreamPrivacyData
        this
        .LogCreateMap<ConvertIPLibTypes.StreamPrivacyData, InternalTypesStreaming.StreamPrivacyData>()
        .LogReverseMap<ConvertIPLibTypes.StreamPrivacyData, InternalTypesStreaming.StreamPrivacyData>();
        //Streaming ColorSpace
        this
        .LogCreateMap<ConvertIPLibTypes.ColorSpace, InternalTypesStreaming.ColorSpace>()
        .LogReverseMap<ConvertIPLibTypes.ColorSpace, InternalTypesStreaming.ColorSpace>();
        //Streaming ColorTcs
        this
        .LogCreateMap<ConvertIPLibTypes.ColorTcs, InternalTypesStreaming.ColorTcs>()
        .LogReverseMap<ConvertIPLibTypes.ColorTcs, InternalTypesStreaming.ColorTcs>();
        //Streaming PixelFormat
        this
        .LogCreateMap<ConvertIPLibTypes.PixelFormat, InternalTypesStreaming.PixelFormat>()
        .LogReverseMap<ConvertIPLibTypes.PixelFormat, InternalTypesStreaming.PixelFormat>();
        //Streaming VideoCodec
        this
        .LogCreateMap<ConvertIPLibTypes.VideoCodec, InternalTypesStreaming.VideoCodec>()
        .ConvertUsingEnumMapping(opt => opt.MapByValue())
        .LogReverseMap<ConvertIPLibTypes.VideoCodec, InternalTypesStreaming.VideoCodec>();
        // AudioIndex
        this
        .LogCreateMap<ConvertIPLibTypes.AudioIndex, InternalTypesSignal.AudioIndex>()
        .ConvertUsingEnumMapping(opt => opt.MapByName())
        .LogReverseMap<ConvertIPLibTypes.AudioIndex, InternalTypesSignal.AudioIndex>();
        //VideoMode
        this
        .LogCreateMap<ConvertIPLibTypes.VideoMode, InternalTypesVideoSettings.VideoMode>()
        .LogReverseMap<ConvertIPLibTypes.VideoMode, InternalTypesVideoSettings.VideoMode>();
        // SignalInfo VideoInfo
        this
        .LogCreateMap<ConvertIPLibTypes.VideoInfo, InternalTypesSignal.VideoInfo>()
        .LogReverseMap<ConvertIPLibTypes.VideoInfo, InternalTypesSignal.VideoInfo>();
        //Streaming VideoStreamDetails
        this
        .LogCreateMap<ConvertIPLibTypes.VideoStreamDetails, InternalTypesStreaming.VideoStreamDetails>()
        .LogReverseMap<ConvertIPLibTypes.VideoStreamDetails, InternalTypesStreaming.VideoStreamDetails>();
        //Streaming StreamType
        this
        .LogCreateMap<ConvertIPLibTypes.StreamType, InternalTypesStreaming.StreamType>()
        .LogReverseMap<ConvertIPLibTypes.StreamType, InternalTypesStreaming.StreamType>();
        //PtpMode
        this
        .LogCreateMap<ConvertIPLibTypes.PtpMode, InternalTypesDevice.PtpMode>()
        .LogReverseMap<ConvertIPLibTypes.PtpMode, InternalTypesDevice.PtpMode>();
        //Streaming SignalState
        this
        .LogCreateMap<ConvertIPLibTypes.SignalState, InternalTypesStreaming.SignalState>()
        .LogReverseMap<ConvertIPLibTypes.SignalState, InternalTypesStreaming.SignalState>();
        //Streaming AudioSource
        this
        .LogCreateMap<ConvertIPLibTypes.AudioSource, InternalTypesStreaming.AudioSource>()
        .LogReverseMap<ConvertIPLibTypes.AudioSource, InternalTypesStreaming.AudioSource>();
        //Signal AudioMode
        this
        .LogCreateMap<ConvertIPLibTypes.AudioMode, InternalTypesSignal.AudioMode>()
        .LogReverseMap<ConvertIPLibTypes.AudioMode, InternalTypesSignal.AudioMode>();
        // Signal Info AudioSignalInfo
        this
        .LogCreateMap<ConvertIPLibTypes.AudioSignalInfo, InternalTypesSignal.AudioSignalInfo>()
        .LogReverseMap<ConvertIPLibTypes.AudioSignalInfo, InternalTypesSignal.AudioSignalInfo>();
        // Signal Info AudioInfo
        this
        .LogCreateMap<ConvertIPLibTypes.AudioInfo, InternalTypesSignal.AudioInfo>()
        .LogReverseMap<ConvertIPLibTypes.AudioInfo, InternalTypesSignal.AudioInfo>();
        // Streaming StreamConnectionStatus
        this
        .LogCreateMap<ConvertIPLibTypes.StreamConnectionStatus, InternalTypesStreaming.StreamConnectionStatus>()
        .ConvertUsingEnumMapping(opt => opt.MapByName())
        .LogReverseMap<ConvertIPLibTypes.StreamConnectionStatus, InternalTypesStreaming.StreamConnectionStatus>();
        //Streaming AudioStreamDetails
        this
        .LogCreateMap<ConvertIPLibTypes.AudioStreamDetails, InternalTypesStreaming.AudioStreamDetails>()
        .LogReverseMap<ConvertIPLibTypes.AudioStreamDetails, InternalTypesStreaming.AudioStreamDetails>();
        // Streaming StreamStatus
        this
        .LogCreateMap<ConvertIPLibTypes.StreamStatusBase, InternalTypesStreaming.StreamStatusBase>()
        .LogReverseMap<ConvertIPLibTypes.StreamStatusBase, InternalTypesStreaming.StreamStatusBase>();
        // Streaming UsbStreamStatus
        this
        .LogCreateMap<ConvertIPLibTypes.UsbStreamStatus, InternalTypesStreaming.UsbStreamStatus>()
        .LogReverseMap<ConvertIPLibTypes.UsbStreamStatus, InternalTypesStreaming.UsbStreamStatus>();
        // Streaming AVStreamStatusBase
        this
        .LogCreateMap<ConvertIPLibTypes.AVStreamStatusBase, InternalTypesStreaming.AVStreamStatusBase>()
        .LogReverseMap<ConvertIPLibTypes.AVStreamStatusBase, InternalTypesStreaming.AVStreamStatusBase>();
        //Streaming VideoStreamStatus
        this
        .LogCreateMap<ConvertIPLibTypes.VideoStreamStatus, InternalTypesStreaming.VideoStreamStatus>()
        .LogReverseMap<ConvertIPLibTypes.VideoStreamStatus, InternalTypesStreaming.VideoStreamStatus>();
        //Streaming AudioStreamStatus
        this
        .LogCreateMap<ConvertIPLibTypes.AudioStreamStatus, InternalTypesStreaming.AudioStreamStatus>()
        .LogReverseMap<ConvertIPLibTypes.AudioStreamStatus, InternalTypesStreaming.AudioStreamStatus>();
        //Diagnostics SelectPrivateKey
        this
        .LogCreateMap<ConvertIPLibTypes.SelectPrivateKey, InternalTypesDiagnostics.SelectPrivateKey>()
        .ConvertUsingEnumMapping(opt => opt.MapByName())
        .LogReverseMap<ConvertIPLibTypes.SelectPrivateKey, InternalTypesDiagnostics.SelectPrivateKey>();
        //Diagnostics ServiceType
        this
        .LogCreateMap<ConvertIPLibTypes.ServiceType, InternalTypesDiagnostics.ServiceType>()
        .ConvertUsingEnumMapping(opt => opt.MapByName())
        .LogReverseMap<ConvertIPLibTypes.ServiceType, InternalTypesDiagnostics.ServiceType>();
        //Diagnostics ServerStatus
        this
        .LogCreateMap<ConvertIPLibTypes.ServerStatus, InternalTypesDiagnostics.ServerStatus>()
        .LogReverseMap<ConvertIPLibTypes.ServerStatus, InternalTypesDiagnostics.ServerStatus>();
        //Diagnostics ServiceStatus
        this
        .LogCreateMap<ConvertIPLibTypes.ServiceStatus, InternalTypesDiagnostics.ServiceStatus>()
        .LogReverseMap<ConvertIPLibTypes.ServiceStatus, InternalTypesDiagnostics.ServiceStatus>();
        //Diagnostics StreamingConfig
        this
        .LogCreateMap<ConvertIPLibTypes.TelemetryInfo, Diagnostics.R5.StreamingConfig>()
        .LogReverseMap<ConvertIPLibTypes.TelemetryInfo, Diagnostics.R5.StreamingConfig>();
        //Diagnostics PacketResolution
        this
        .LogCreateMap<ConvertIPLibTypes.PacketResolution, Diagnostics.R5.PacketResolution>()
        .LogReverseMap<ConvertIPLibTypes.PacketResolution, Diagnostics.R5.PacketResolution>();
        //Diagnostics ControlSettings
        this
        .LogCreateMap<ConvertIPLibTypes.TelemetryControlSettings, Diagnostics.R5.ControlSettings>()
        .LogReverseMap<ConvertIPLibTypes.TelemetryControlSettings, Diagnostics.R5.ControlSettings>();
        //Diagnostics OtherSettings
        this
        .LogCreateMap<ConvertIPLibTypes.OtherSettings, Diagnostics.R5.OtherSettings>()
        .LogReverseMap<ConvertIPLibTypes.OtherSettings, Diagnostics.R5.OtherSettings>();
        //Diagnostics DeviceStatus
        this
        .LogCreateMap<ConvertIPLibTypes.DiagnosticStatus, Diagnostics.R5.DeviceStatus>()
        .LogReverseMap<ConvertIPLibTypes.DiagnosticStatus, Diagnostics.R5.DeviceStatus>();
        //Diagnostics DiagnosticR5Data
        this
        .LogCreateMap<ConvertIPLibTypes.DiagnosticDataCollection, Diagnostics.DiagnosticR5Data>()
        .LogReverseMap<ConvertIPLibTypes.DiagnosticDataCollection, Diagnostics.DiagnosticR5Data>();
        // Elapsed is read while the stopwatch is still running, so the logged figure covers
        // everything up to this call. With the N3 format specifier the value is shown with three
        // decimals and group separators; for example, 12.3456 ms appears as 12.346 and 1234.5 ms
        // as 1,234.500 under an English culture.
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName} took {Time:N3}ms.", nameof(ConvertIPMappingProfile), stopwatch.Elapsed.TotalMilliseconds);
        // Stopping after the trace has no effect on the logged value, since the stopwatch is a
        // local that goes out of scope when the constructor returns.
        stopwatch.Stop();
    }
}
