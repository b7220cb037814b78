/*
 * Defines the AutoMapper profile that converts between the device's internal model types and the
 * contract types used by the public, private-service and local-service controllers. Where a
 * reverse map is chained, the conversion also runs in the other direction. All registration
 * happens in the constructor. Most pairs match members by name, while enums follow name or value
 * rules, nested settings are flattened or wrapped by explicit member rules, and some pairs hand
 * off to converter classes or extension methods. Some maps rely on others for nested members, such
 * as routing settings, USB encryption data and privacy data, and the time the constructor takes is
 * traced through an optional logger.
 */
using System.Diagnostics;
using AppService.AutoMapperProfile.Public.Converters;
using AppService.Connection;
using AppService.Controllers;
using AppService.Controllers.Extensions;
using AppService.OSD;
using AppService.Streaming;
using AppService.TimeSettings;
using AppService.USB;
using AutoMapper;
using AutoMapper.Extensions.EnumMapping;
using InternalTypes.Device;
using InternalTypes.Diagnostics;
using InternalTypes.Network;
using InternalTypes.Streaming;
using InternalTypes.VideoSettings;
using OperationalMode = AppService.Controllers.OperationalMode;
using SfpModuleSpeed = AppService.Controllers.SfpModuleSpeed;
using VideoBandwidthSettings = AppService.Controllers.VideoBandwidthSettings;

namespace AppService.AutoMapperProfile;

/// <summary>
/// Holds no fields of its own; its whole effect is the set of maps its constructor registers.
/// </summary>
public class PublicMappingProfile : Profile
{
    /// <summary>
    /// Each LogCreateMap call registers one source-to-destination map and returns its expression,
    /// which the chained ForMember, ConvertUsing or LogReverseMap calls then configure. A pair
    /// needs its own call in each direction unless a reverse map is chained.
    /// </summary>
    public PublicMappingProfile()
    {
        // Started before the first registration, so the time traced at the end covers every map
        // below.
        var sw = Stopwatch.StartNew();
        // The null-conditional call skips the trace when no logger has been set, and construction
        // goes on unchanged.
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName}...", nameof(PublicMappingProfile));

        // Signal settings
        this.LogCreateMap<InternalTypes.Device.OperationalMode, OperationalMode>().LogReverseMap();
        // Enum pairs like these carry no enum-mapping options, so their values are paired by the
        // library's own enum handling in both directions.
        this.LogCreateMap<InternalTypes.Device.SfpModuleSpeed, SfpModuleSpeed>().LogReverseMap();

        // Common
        this.LogCreateMap<StreamOutputDestination, StreamOutput>().LogReverseMap();

        // Connection settings go through a dedicated converter class in each direction instead of
        // member matching, so a change to either type's members has to be made in the matching
        // converter too.
        this.LogCreateMap<Controllers.ConnectionSettings, InternalTypes.Device.ConnectionSettings>().ConvertUsing(new PublicConnectionSettingsConverter());
        this.LogCreateMap<InternalTypes.Device.ConnectionSettings, Controllers.ConnectionSettings>().ConvertUsing(new InternalConnectionSettingsConverter());

        // MapByValue pairs members by their numeric values, so both enums must keep the same
        // numbers even where the names differ.
        this.LogCreateMap<InternalTypes.Streaming.StreamType, Controllers.StreamType>().ConvertUsingEnumMapping(opt => opt.MapByValue()).LogReverseMap();
        // Connection status is paired by number as well, so the same rule holds for its values.
        this.LogCreateMap<InternalTypes.Streaming.StreamConnectionStatus, Controllers.StreamConnectionStatus>().ConvertUsingEnumMapping(opt => opt.MapByValue()).LogReverseMap();
        this.LogCreateMap<InternalTypes.Streaming.AudioSource, AudioStreamInputSource>().LogReverseMap();
        // Signal state is paired by member name instead, so renaming a member on only one side
        // breaks the pairing even when the numbers still match.
        this.LogCreateMap<InternalTypes.Streaming.SignalState, StreamSignalState>().ConvertUsingEnumMapping(opt => opt.MapByName(false)).LogReverseMap();

        // IncludeAllDerived extends this base map to the derived status types registered below. An
        // object typed as the base but holding, for example, a video stream status is then mapped
        // through the video map and yields the derived public type.
        this.LogCreateMap<InternalTypes.Streaming.StreamStatusBase, Controllers.StreamStatusBase>().IncludeAllDerived().LogReverseMap();
        this.LogCreateMap<InternalTypes.Streaming.StreamConnectionBase, Controllers.StreamConnectionBase>().LogReverseMap();
        this.LogCreateMap<InternalTypes.Streaming.AVStreamStatusBase, Controllers.AVStreamStatusBase>().LogReverseMap();

        this.LogCreateMap<InternalTypes.Streaming.VideoStreamStatus, Controllers.VideoStreamStatus>().LogReverseMap();
        this.LogCreateMap<InternalTypes.Streaming.AudioStreamStatus, Controllers.AudioStreamStatus>().LogReverseMap();
        // The source type here comes from the AppService.Streaming namespace, not the internal
        // streaming types, as the qualifier shows.
        this.LogCreateMap<Streaming.BitrateBounds, Controllers.BitrateBounds>().LogReverseMap();

        this.LogCreateMap<InternalTypes.Streaming.UsbStreamStatus, Controllers.UsbStreamStatus>().LogReverseMap();

        this.LogCreateMap<InternalTypes.Streaming.RoutingScheme, Controllers.RoutingScheme>().LogReverseMap();
        this.LogCreateMap<InternalTypes.Streaming.VideoBandwidthLevel, Controllers.VideoBandwidthLevel>().LogReverseMap();

        // Sharing mode is paired by number, unlike the connection sharing map further down, which
        // sets no enum options.
        this.LogCreateMap<InternalTypes.Device.SharingMode, StreamSharingMode>().ConvertUsingEnumMapping(opt => opt.MapByValue()).LogReverseMap();

        // Flattens the nested bandwidth settings into top-level members and renames the two
        // bitrate members, for example an HD target of 20 and a UHD target of 40 become
        // TargetBitrateHD 20 and TargetBitrateUHD 40. The reverse map built from these member
        // paths writes the values back into the nested object.
        this.LogCreateMap<CompleteVideoBandwidthSettings, VideoBandwidthSettings>()
            .ForMember(dest => dest.Level, opt => opt.MapFrom(src => src.BandwidthSettings.Level))
            .ForMember(dest => dest.TargetBitrateHD, opt => opt.MapFrom(src => src.BandwidthSettings.TargetBitrateHDInMbps))
            .ForMember(dest => dest.TargetBitrateUHD, opt => opt.MapFrom(src => src.BandwidthSettings.TargetBitrateUHDInMbps))
            .LogReverseMap();

        // the various settings won't ever be null, but may be in nonsensical states, so need to ensure nulls go through as nulls rather than being mangled by defaults
        this.LogCreateMap<CompleteStreamRoutingSettings, RoutingSettings>()
            .ForMember(dest => dest.RoutingScheme, opt => opt.MapFrom(src => src.Settings.Scheme))
            .ForMember(dest => dest.Port, opt => opt.MapFrom(src => src.Settings.Port))
            .ForMember(dest => dest.Address, opt => opt.MapFrom(src => src.Settings.Address))
            .ForMember(dest => dest.RedundancyPort, opt => opt.MapFrom(src => src.Settings.RedundancyPort))
            .ForMember(dest => dest.RedundancyAddress, opt => opt.MapFrom(src => src.Settings.RedundancyAddress));
        // Builds a public routing object from bare internal settings. The two constants replace
        // any real values, so every object made here has index 0 and video type; the
        // complete-settings map above is the path that carries real ones.
        this.LogCreateMap<InternalTypes.Streaming.StreamRoutingSettings, RoutingSettings>()
            .ForMember(dest => dest.RoutingScheme, opt => opt.MapFrom(src => src.Scheme))
            .ForMember(dest => dest.Port, opt => opt.MapFrom(src => src.Port))
            .ForMember(dest => dest.Address, opt => opt.MapFrom(src => src.Address))
            .ForMember(dest => dest.RedundancyPort, opt => opt.MapFrom(src => src.RedundancyPort))
            .ForMember(dest => dest.RedundancyAddress, opt => opt.MapFrom(src => src.RedundancyAddress))
            .ForMember(dest => dest.Index, opt => opt.MapFrom(_ => 0)) // the internal settings carry no index
            .ForMember(dest => dest.Type, opt => opt.MapFrom(_ => InternalTypes.Streaming.StreamType.Video));  // the internal settings carry no type, defaulted to Video
        // Index and Type have no place in the bare settings and are dropped, for example a public
        // object with index 2 and port 5004 yields settings holding only the port and the other
        // addressing members. No reverse is chained, since the map just above covers the other
        // direction.
        this.LogCreateMap<RoutingSettings, InternalTypes.Streaming.StreamRoutingSettings>() // NB: needs wrapping in Settings object
            .ForMember(dest => dest.Scheme, opt => opt.MapFrom(src => src.RoutingScheme))
            .ForMember(dest => dest.Port, opt => opt.MapFrom(src => src.Port))
            .ForMember(dest => dest.Address, opt => opt.MapFrom(src => src.Address))
            .ForMember(dest => dest.RedundancyPort, opt => opt.MapFrom(src => src.RedundancyPort))
            .ForMember(dest => dest.RedundancyAddress, opt => opt.MapFrom(src => src.RedundancyAddress));
        // Settings is mapped from the whole source object, which runs the map just above to build
        // the nested settings, while Index and Type stay on the outer object. With the example
        // above, the result keeps index 2 and its type beside settings holding port 5004. This is
        // the counterpart of the complete-settings map at the start of this group, and the two
        // must stay in step.
        this.LogCreateMap<RoutingSettings, CompleteStreamRoutingSettings>()
            .ForMember(dest => dest.Settings, opt => opt.MapFrom(src => src))
            .ForMember(dest => dest.Index, opt => opt.MapFrom(src => src.Index))
            .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.Type));

        // Network settings
        this.LogCreateMap<InternalTypes.Device.DeviceIdentity, Controllers.DeviceIdentity>().LogReverseMap();
        // IGMP control is paired by member name in both directions.
        this.LogCreateMap<InternalTypes.Network.IgmpControl, Controllers.IgmpControl>().ConvertUsingEnumMapping(opt => opt.MapByName()).LogReverseMap();
        this.LogCreateMap<InternalTypes.Streaming.ConnectedDevice, Controllers.ConnectedDevice>().LogReverseMap();
        // Connection sharing sets no enum options, unlike the sharing mode map above, which pairs
        // by number.
        this.LogCreateMap<InternalTypes.Device.ConnectionSharing, ConnectionSharingMode>().LogReverseMap();

        // Time settings
        this.LogCreateMap<DeviceTimeStatus, TimeKeepingStatus>();
        // Time status maps run from device to public types only; no reverse is added, so a public
        // status has no registered path back to a device type here.
        this.LogCreateMap<TimeSettings.PtpStatus, Controllers.PtpStatus>();
        this.LogCreateMap<DeviceTimeSettings, Controllers.TimeSettings>();
        // Changes are applied onto device settings by matching member names, with no reverse. The
        // map on the line above turns device settings into their public form.
        this.LogCreateMap<TimeSettingsChanges, DeviceTimeSettings>();
        this.LogCreateMap<TimeSettings.PtpSettings, Controllers.PtpSettings>();
        // The counterpart of the map above is written out separately so that the internet protocol
        // member is always set to IPv4, whatever the public settings carry.
        this.LogCreateMap<Controllers.PtpSettings, TimeSettings.PtpSettings>().ForMember(dest => dest.InternetProtocol, opt => opt.MapFrom(_ => IpConfiguration.IPv4));
        this.LogCreateMap<GlobalPtpSettings, PtpGlobalSettings>().LogReverseMap();

        // Diagnostic settings
        this.LogCreateMap<R5DiagnosticControlSettings, AppService.Diagnostics.R5.ControlSettings>().LogReverseMap();
        // The diagnostic status and settings types in this group map by matching names in both
        // directions, and the private key selection and service type enums among them are paired
        // by name.
        this.LogCreateMap<R5DiagnosticStreamingData, AppService.Diagnostics.R5.StreamingConfig>().LogReverseMap();
        this.LogCreateMap<R5OtherSettings, AppService.Diagnostics.R5.OtherSettings>().LogReverseMap();
        this.LogCreateMap<R5ServerStatusSelectPrivateKey, InternalTypes.Diagnostics.SelectPrivateKey>().ConvertUsingEnumMapping(opt => opt.MapByName()).LogReverseMap();
        this.LogCreateMap<R5DiagnosticControlSettingsCaptureRejectedPackets, AppService.Diagnostics.R5.PacketResolution>().LogReverseMap();
        this.LogCreateMap<R5ServiceStatusService, InternalTypes.Diagnostics.ServiceType>().ConvertUsingEnumMapping(opt => opt.MapByName()).LogReverseMap();
        this.LogCreateMap<R5ServerStatus, InternalTypes.Diagnostics.ServerStatus>().LogReverseMap();
        this.LogCreateMap<R5ServiceStatus, InternalTypes.Diagnostics.ServiceStatus>().LogReverseMap();
        this.LogCreateMap<R5Status, AppService.Diagnostics.R5.DeviceStatus>().LogReverseMap();

        // Nmos settings
        this.LogCreateMap<InternalTypes.Nmos.ConnectorAssignmentMethod, AssignmentMethod>().LogReverseMap();
        this.LogCreateMap<InternalTypes.Nmos.NmosApiVersion, NmosApiVersion>().LogReverseMap();
        // Two values are paired by hand: Both becomes BothMdnsAndDnsSd and Invalid becomes
        // Automatic. All other values follow the extension's default pairing.
        this.LogCreateMap<InternalTypes.Nmos.NmosRegistryDiscoveryMethod, NmosRegistryDiscoveryMethod>().ConvertUsingEnumMapping(opt =>
            opt.MapValue(InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Both, NmosRegistryDiscoveryMethod.BothMdnsAndDnsSd)
                .MapValue(InternalTypes.Nmos.NmosRegistryDiscoveryMethod.Invalid, NmosRegistryDiscoveryMethod.Automatic)).LogReverseMap();

        // UI settings
        this.LogCreateMap<InternalTypes.Device.ButtonLock, Controllers.ButtonLock>().LogReverseMap();

        // Video settings
        this.LogCreateMap<InternalTypes.VideoSettings.VideoMode, Controllers.VideoMode>()
            .ForMember(dest => dest.Resolution, opt => opt.MapFrom(src => new Resolution(src.Height, src.Width))) // Resolution value object
            .ForMember(dest => dest.RefreshRate, opt => opt.MapFrom(src => src.RefreshRate));
        // Unpacks the Resolution object into separate width and height members, the counterpart of
        // the map above that packs them, and copies the refresh rate as it is.
        this.LogCreateMap<Controllers.VideoMode, InternalTypes.VideoSettings.VideoMode>()
            .ForMember(dest => dest.Width, opt => opt.MapFrom(src => src.Resolution.Width)) // Resolution value object
            .ForMember(dest => dest.Height, opt => opt.MapFrom(src => src.Resolution.Height)) // Resolution value object
            .ForMember(dest => dest.RefreshRate, opt => opt.MapFrom(src => src.RefreshRate));
        this.LogCreateMap<InternalTypes.Signal.VideoInfo, VideoInfo>().LogReverseMap();
        this.LogCreateMap<InternalTypes.Streaming.VideoCodec, Controllers.VideoCodec>().ConvertUsingEnumMapping(opt => opt.MapByName(false)).LogReverseMap();
        // For example, internal value 0 becomes public 1 and internal 2 becomes public 3; the cast
        // does not check that the result is a defined public member.
        this.LogCreateMap<InternalTypes.Signal.AudioDataType, AudioDataType>().ConvertUsing(src => (AudioDataType)((int)src + 1)); // public values are offset by one from the internal ones
        // The inverse of the map above, so public 1 returns to internal 0. A public value of 0
        // would become internal -1, because C# enum casts accept any number. Both lambdas must
        // change together if the offset changes.
        this.LogCreateMap<AudioDataType, InternalTypes.Signal.AudioDataType>().ConvertUsing(src => (InternalTypes.Signal.AudioDataType)((int)src - 1));
        // Each internal member is cast to int before assignment, so the public audio mode carries
        // plain numbers; for an enum-typed member that number is its underlying value.
        this.LogCreateMap<InternalTypes.Signal.AudioMode, AudioMode>()
            .ForMember(dest => dest.SampleRate, opt => opt.MapFrom(src => (int)src.SampleRate))
            .ForMember(dest => dest.ChannelNumber, opt => opt.MapFrom(src => (int)src.ChannelNumber))
            .ForMember(dest => dest.MeasuredSampleRate, opt => opt.MapFrom(src => (int)src.MeasuredSampleRate))
            .ForMember(dest => dest.BitDepth, opt => opt.MapFrom(src => (int)src.BitDepth));
        // The reverse hands the int values straight to the internal members and leaves any
        // conversion to the internal member types to AutoMapper.
        this.LogCreateMap<AudioMode, InternalTypes.Signal.AudioMode>()
            .ForMember(dest => dest.SampleRate, opt => opt.MapFrom(src => src.SampleRate))
            .ForMember(dest => dest.ChannelNumber, opt => opt.MapFrom(src => src.ChannelNumber))
            .ForMember(dest => dest.MeasuredSampleRate, opt => opt.MapFrom(src => src.MeasuredSampleRate))
            .ForMember(dest => dest.BitDepth, opt => opt.MapFrom(src => src.BitDepth));
        this.LogCreateMap<InternalTypes.Signal.AudioInfo, AudioInfo>().LogReverseMap();
        this.LogCreateMap<InternalTypes.Signal.AudioSignalInfo, AudioSignalInfo>().LogReverseMap();
        // One-way map; the EDID status map below uses it for its Source member.
        this.LogCreateMap<InternalTypes.VideoSettings.EdidUsage, EdidSource>();
        // The nested public info is built by hand rather than through the video mode map, so only
        // here does a refresh rate of zero or less turn into null. For example, a preferred mode
        // of 1920 by 1080 at 0 becomes a 1920 by 1080 resolution with no refresh rate, while 60
        // stays 60. No reverse is added, so EDID status flows only toward the public side.
        this.LogCreateMap<InternalTypes.VideoSettings.EdidInfo, EdidStatus>()
            .ForMember(dest => dest.Info, opt => opt.MapFrom(src => new Controllers.EdidInfo
            {
                Manufacturer = src.Manufacturer,
                Model = src.Model,

                PreferredMode = new Controllers.VideoMode
                {
                    Resolution = new Resolution
                    {
                        Height = src.PreferredMode.Height,
                        Width = src.PreferredMode.Width
                    },

                    RefreshRate = src.PreferredMode.RefreshRate > 0 ? src.PreferredMode.RefreshRate : null
                }
            }))
            .ForMember(dest => dest.Source, opt => opt.MapFrom(src => src.Usage))
            .ForMember(dest => dest.VideoConnectorId, opt => opt.MapFrom(src => src.DisplayConnectorId));

        // Generic settings
        this.LogCreateMap<InternalTypes.Network.NetworkConnector, NetworkConnectorId>().ConvertUsingEnumMapping(opt => opt.MapValue(InternalTypes.Network.NetworkConnector.SFP1, NetworkConnectorId.SFP1)).LogReverseMap();
        // Gathers the name, variant flag and parent layout code into a nested code object and
        // copies both descriptions beside it.
        this.LogCreateMap<InternalTypes.Locale.KeyboardLayout, KeyboardLayout>()
            .ForMember(dest => dest.Code, opt => opt.MapFrom(src => new KeyboardCode
            {
                Name = src.Name,
                IsVariant = src.IsVariant,
                ParentLayoutCode = src.ParentLayoutCode,
            }))
            .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
            .ForMember(dest => dest.ShortDescription, opt => opt.MapFrom(src => src.ShortDescription));

        // Rebuilds an internal layout from a code object alone. A null parent code becomes an
        // empty string and both descriptions become empty strings, so a layout mapped out and back
        // keeps its name, variant flag and parent but loses its descriptions.
        this.LogCreateMap<KeyboardCode, InternalTypes.Locale.KeyboardLayout>()
            .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Name))
            .ForMember(dest => dest.IsVariant, opt => opt.MapFrom(src => src.IsVariant))
            .ForMember(dest => dest.ParentLayoutCode, opt => opt.MapFrom(src => src.ParentLayoutCode ?? string.Empty))
            .ForMember(dest => dest.Description, opt => opt.MapFrom(src => string.Empty))
            .ForMember(dest => dest.ShortDescription, opt => opt.MapFrom(src => string.Empty));

        // No options are given, so members are paired by the extension's default rule in both
        // directions.
        this.LogCreateMap<Controllers.Codec, InternalTypes.VideoSettings.Codec>().ConvertUsingEnumMapping().LogReverseMap();

        // Connection stuff
        this.LogCreateMap<PrivateService.Controllers.UsbEncryptionData, UsbEncryptionData>().ConvertUsing(dto => dto.ToInternal());
        // Each USB encryption data conversion delegates to a ToInternal, ToServerDTO or
        // ToClientDTO extension method, one map per direction and DTO type. The connection request
        // map below relies on these for its nested encryption data.
        this.LogCreateMap<PrivateService.Clients.UsbEncryptionData, AppService.USB.UsbEncryptionData>().ConvertUsing(dto => dto.ToInternal());
        this.LogCreateMap<AppService.USB.UsbEncryptionData, PrivateService.Controllers.UsbEncryptionData>().ConvertUsing(intern => intern.ToServerDTO());
        this.LogCreateMap<AppService.USB.UsbEncryptionData, PrivateService.Clients.UsbEncryptionData>().ConvertUsing(intern => intern.ToClientDTO());

        // note: we're flattening out the DTO here, because it makes more functional sense than embedding an unnecessary class
        // which results in clunkier calling code, but it does complicate matters (however, the alternative doesn't get around the 
        // issue either as there would be a need to do a similarly situated mapping between the nested classes). There's no nice
        // way around it, we just have to be extra vigilant about any changes to these DTO structures (which shouldn't be happening
        // too often anyway)
        this.LogCreateMap<PrivateService.Controllers.ConnectionRequest, Connection.ConnectRequest>()
            .ForMember(intern => intern.UnicastDestinationAddress, opt => opt.MapFrom(dto => dto.UnicastDestinationAddress))
            .ForMember(intern => intern.UnicastVideoPort, opt => opt.MapFrom(dto => dto.UnicastDestinationVideoPort))
            .ForMember(intern => intern.UnicastAudioPort, opt => opt.MapFrom(dto => dto.UnicastDestinationAudioPort))
            .ForMember(intern => intern.UnicastRedundancyDestinationAddress, opt => opt.MapFrom(dto => dto.UnicastRedundancyDestinationAddress))// optional
            .ForMember(intern => intern.UnicastRedundancyVideoPort, opt => opt.MapFrom(dto => dto.UnicastRedundancyDestinationVideoPort))// optional
            .ForMember(intern => intern.UnicastRedundancyAudioPort, opt => opt.MapFrom(dto => dto.UnicastRedundancyDestinationAudioPort))// optional 
            .ForMember(intern => intern.ReceiverUuid, opt => opt.MapFrom(dto => dto.UsbConnectionData.ReceiverId))
            .ForMember(intern => intern.ReceiverUsbAddress, opt => opt.MapFrom(dto => dto.UsbConnectionData.ReceiverUsbAddress))
            .ForMember(intern => intern.EncryptionData, opt => opt.MapFrom(dto => dto.UsbConnectionData.EncryptionData)) // depth mapping taken care of with existing profile entry
            .LogReverseMap();

        // These enum pairs set no enum options, while the private video codec pair below is paired
        // by number.
        this.LogCreateMap<PrivateService.Controllers.PixelFormat, InternalTypes.Streaming.PixelFormat>().LogReverseMap();
        this.LogCreateMap<PrivateService.Controllers.ColorSpace, InternalTypes.Streaming.ColorSpace>().LogReverseMap();
        this.LogCreateMap<PrivateService.Controllers.ColorTcs, InternalTypes.Streaming.ColorTcs>().LogReverseMap();
        // Paired by number, whereas the public video codec map earlier pairs the same internal
        // enum by name.
        this.LogCreateMap<PrivateService.Controllers.VideoCodec, InternalTypes.Streaming.VideoCodec>().ConvertUsingEnumMapping(opt => opt.MapByValue()).LogReverseMap();

        // Privacy data goes through a converter class in each direction; the audio stream details
        // map below reaches this internal-to-private one for its PrivacyData member.
        this.LogCreateMap<StreamPrivacyData, PrivateService.Controllers.StreamPrivacyData>().ConvertUsing(new InternalToPrivateStreamPrivacyDataConverter());
        this.LogCreateMap<PrivateService.Controllers.StreamPrivacyData, StreamPrivacyData>().ConvertUsing(new PrivateToInternalStreamPrivacyDataConverter());
        // One-way map by matching member names only.
        this.LogCreateMap<VideoStreamDetails, PrivateService.Controllers.VideoStreamDetails>();
        // Each member is named explicitly, and the last four flatten the nested audio mode into
        // top-level ints by casting, so the DTO carries no audio mode object of its own. No
        // reverse map is added.
        this.LogCreateMap<AudioStreamDetails, PrivateService.Controllers.AudioStreamDetails>()
            .ForMember(intern => intern.SdpUrl, opt => opt.MapFrom(dto => dto.SdpUrl))
            .ForMember(intern => intern.Source, opt => opt.MapFrom(dto => dto.Source))
            .ForMember(intern => intern.Destination, opt => opt.MapFrom(dto => dto.Destination))
            .ForMember(intern => intern.DestinationPort, opt => opt.MapFrom(dto => dto.DestinationPort))
            .ForMember(intern => intern.RedundancySource, opt => opt.MapFrom(dto => dto.RedundancySource))
            .ForMember(intern => intern.RedundancyDestination, opt => opt.MapFrom(dto => dto.RedundancyDestination))
            .ForMember(intern => intern.RedundancyDestinationPort, opt => opt.MapFrom(dto => dto.RedundancyDestinationPort))
            .ForMember(intern => intern.RtpPayloadType, opt => opt.MapFrom(dto => dto.RtpPayloadType))
            .ForMember(intern => intern.IsRedundancyEnabled, opt => opt.MapFrom(dto => dto.IsRedundancyEnabled))
            .ForMember(intern => intern.IsIpmxMode, opt => opt.MapFrom(dto => dto.IsIpmxMode))
            .ForMember(intern => intern.LinkOffset, opt => opt.MapFrom(dto => dto.LinkOffset))
            .ForMember(intern => intern.PrivacyData, opt => opt.MapFrom(dto => dto.PrivacyData))
            .ForMember(intern => intern.AudioFormat, opt => opt.MapFrom(dto => dto.AudioFormat))
            .ForMember(intern => intern.PacketTime, opt => opt.MapFrom(dto => dto.PacketTime))
            .ForMember(intern => intern.BitDepth, opt => opt.MapFrom(dto => (int)dto.AudioMode.BitDepth))
            .ForMember(intern => intern.SampleRate, opt => opt.MapFrom(dto => (int)dto.AudioMode.SampleRate))
            .ForMember(intern => intern.ChannelNumber, opt => opt.MapFrom(dto => (int)dto.AudioMode.ChannelNumber))
            .ForMember(intern => intern.MeasuredSampleRate, opt => opt.MapFrom(dto => (int)dto.AudioMode.MeasuredSampleRate));

        // Converts a connect result into a connection grant through a converter class, in one
        // direction only.
        this.LogCreateMap<ConnectResult, PrivateService.Controllers.ConnectionGrant>().ConvertUsing(new ConnectionResultConverter());

        // OSD Overlay
        this.LogCreateMap<LocalService.Controllers.OverlayMessageBoxSettings, AppService.OSD.OverlayMessageBoxSettings>().LogReverseMap();
        // The overlay types map between the local-service contracts and the OSD types in both
        // directions by matching names.
        this.LogCreateMap<LocalService.Controllers.OverlayMessageId, AppService.OSD.OverlayMessageId>().LogReverseMap();
        this.LogCreateMap<LocalService.Controllers.OverlayMessageSeverity, AppService.OSD.OverlayMessageSeverity>().LogReverseMap();
        this.LogCreateMap<LocalService.Controllers.OverlayMessage, AppService.OSD.OverlayMessage>().LogReverseMap();

        // Elapsed is read while the stopwatch still runs and is stopped only afterwards, so
        // stopping has no effect on the traced figure.
        InitProfilingExtensions.Logger?.Trace("[INIT] Initializing {ProfilerName} took {Time:N3}ms.", nameof(PublicMappingProfile), sw.Elapsed.TotalMilliseconds);
        sw.Stop();
    }
}
