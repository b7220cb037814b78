/*
 * Implements the IConvertIP and IR5StatusProvider contracts with fixed answers and no device
 * access, so the rest of the program can run on Windows. Initialize only logs a warning and
 * reports success. Setters, connect calls and privacy or USB configuration return true or
 * ReturnCode.OK without storing anything, so a later getter never reflects what was set. Getters
 * return constants: empty collections, default objects, null for optional settings, or one shared
 * EDID buffer. Status properties are get-only and are not reassigned after construction.
 */
using System;
using System.Collections.Generic;

using ConvertIP.Types;

using Microsoft.Extensions.Logging;

namespace ConvertIP
{
    using NetworkInterface = Types.NetworkInterface;
    using PtpStatus = Types.PtpStatus;

    /// <summary>
    /// Besides its status objects, the only state is the logger and a static EDID buffer, so every
    /// instance answers calls the same way.
    /// </summary>
    public class ConvertIPWindowsDev : IConvertIP, IR5StatusProvider
    {
        /// <summary>
        /// One static 1024-byte array shared by all instances; both EDID read methods return this
        /// same instance, so a caller that writes into it changes what every later read returns.
        /// </summary>
        private static readonly byte[] DefaultEdid = new byte[1024];

        private readonly ILogger logger;

        public ConvertIPWindowsDev(ILoggerFactory loggerFactory)
        {
            // The logger category is this class, so the Initialize warning can be filtered by
            // type.
            logger = loggerFactory.CreateLogger<ConvertIPWindowsDev>();

            // This runs after the property initializer on CurrentHdmiStatus and replaces its
            // value, so an instance reports both input and output connected, each with a 128-byte
            // EDID buffer.
            CurrentHdmiStatus = new HdmiStatus
            {
                IsInputConnected = true, IsOutputConnected = true, CurrentInputEdid = new byte[128], CurrentOutputEdid = new byte[128]
            };
        }

        public bool IsRxMode { get; } = true;

        public bool IsJpegXsMode { get; } = true;

        /// <summary>
        /// Expression-bodied, so every read builds a new dictionary: index 0 maps to 1000 and
        /// indexes 1 and 2 map to 10000, and a caller changing the result does not affect the next
        /// read.
        /// </summary>
        public Dictionary<int, int> SfpHardwareDetectedSpeeds => new() { { 0, 1000 }, { 1, 10000 }, { 2, 10000 } };

        /// <summary>
        /// These status properties are each created once through their type's parameterless
        /// constructor; the dictionaries start and stay empty here.
        /// </summary>
        public PtpStatus CurrentPtpStatus { get; } = new();

        public Dictionary<int, NetworkInterface> CurrentNetworkStatus { get; } = new();

        public TemperatureStatus CurrentTemperatureStatus { get; } = new();

        public Dictionary<int, AudioStreamStatus> CurrentAudioStreamStatus { get; } = new();

        public Dictionary<int, AudioInfo> CurrentAudioSignalInfo { get; } = new();

        public Dictionary<int, VideoStreamStatus> CurrentVideoStreamStatus { get; } = new();

        public CipUsbStatus CurrentUsbStatus { get; } = new();

        /// <summary>
        /// The constructor overwrites this value, so these disconnected flags are never what
        /// callers see.
        /// </summary>
        public HdmiStatus CurrentHdmiStatus { get; } = new()
        {
            IsInputConnected = false, IsOutputConnected = false, CurrentInputEdid = new byte[128], CurrentOutputEdid = new byte[128]
        };

        public event EventHandler<R5StatusChangedEventArgs<PtpStatus>>? PtpStatusChanged;

        public event EventHandler<R5StatusChangedEventArgs<NetworkInterface>>? NetworkStatusChanged;

        public event EventHandler<R5StatusChangedEventArgs<StreamStatusBase>>? BaseStreamStatusChanged;

        public event EventHandler<R5StatusChangedEventArgs<bool>>? NmosResourceRegisteredStateChanged;

        public event EventHandler<R5StatusChangedEventArgs<TemperatureStatus>>? TemperatureStatusChanged;

        public event EventHandler<R5StatusChangedEventArgs<(int streamIndex, AudioInfo data)>>? AudioSignalInfoChanged;

        public event EventHandler<R5StatusChangedEventArgs<HdmiStatus>>? HdmiStatusChanged;

        public event EventHandler<R5StatusChangedEventArgs<VideoInfo>>? VideoSignalInfoChanged;

        public event EventHandler<R5StatusChangedEventArgs<ActionButtonState>>? ButtonStateChanged;

        public event EventHandler<R5StatusChangedEventArgs<CipUsbStatus>>? UsbStatusChanged;

        public event EventHandler<R5StatusChangedEventArgs<CipOverlayStatus>>? OverlayStatusChanged;

        /// <summary>
        /// These three have neither initializer nor setter, so they keep their type defaults; the
        /// registered flag is always false.
        /// </summary>
        public bool CurrentNmosResourceRegisteredStatus { get; }

        public VideoInfo CurrentVideoSignalInfo { get; }

        public CipOverlayStatus CurrentOverlayStatus { get; }

        public bool Initialize()
        {
            // Logged at Information level so the message shows up under the usual logging
            // configuration.
            logger.LogInformation("Currently running on Windows and using empty R5 library. Keep in mind features relying on R5 interactions may not work properly.");
            // Reporting success lets startup go on as though the device library had loaded.
            return true;
        }

        /// <summary>
        /// Returns false rather than null, so callers read the buttons as unlocked instead of as
        /// unknown.
        /// </summary>
        public bool? GetButtonsLocked()
        {
            return false;
        }

        public PtpSettings GetPtpSettings()
        {
            return new PtpSettings();
        }

        public bool? GetLocateDevice()
        {
            return true;
        }

        /// <summary>
        /// An empty interface list with a null PTP status; callers must handle the null.
        /// </summary>
        public (IList<NetworkInterface>, PtpStatus?) GetNetworkAndPtpStatus()
        {
            return (new List<NetworkInterface>(), null);
        }

        /// <summary>
        /// Null tells callers no node settings are available.
        /// </summary>
        public (string Label, string Description, string InterfaceName, int Port)? GetNmosNodeSettings()
        {
            return null;
        }

        public (bool IsEnabled, NmosRegistryServerSelectionType SelectionType, NmosApiVersion ApiVersion, string Host, int? Port)?
            GetNmosRegistryServerSettings()
        {
            return null;
        }

        /// <summary>
        /// Follows the Try pattern: false with a null out value, so callers should not read the
        /// details.
        /// </summary>
        public bool GetVideoStreamDetails(out VideoStreamDetails? videoStreamDetails)
        {
            videoStreamDetails = null;
            return false;
        }

        public bool GetAudioStreamDetails(int streamIndex, out AudioStreamDetails? audioStreamDetails)
        {
            audioStreamDetails = null;
            return false;
        }

        /// <summary>
        /// Returns the same primary and redundancy destinations whatever the stream type or index,
        /// with the redundancy port one above the primary.
        /// </summary>
        public (string DestinationIp, int DestinationPort, string RedundancyDestinationIp, int RedundancyDestinationPort)? GetStreamRoutingSettings(StreamType streamType, int index)
        {
            return ("192.168.154.1", 5050, "192.168.154.2", 5051);
        }

        /// <summary>
        /// The default tuple: the codec holds its enum's zero value and both bitrates are 0.
        /// </summary>
        public (VideoCodec Codec, int BitrateHD, int BitrateUHD) GetVideoStreamQuality(int streamIndex)
        {
            return default;
        }

        /// <summary>
        /// The SDP text is not parsed; the connection is reported as made.
        /// </summary>
        public bool ConnectVideoStreamToSender(string videoSdp)
        {
            return true;
        }

        public bool ConnectAudioStreamToSender(string audioSdp)
        {
            return true;
        }

        public bool ConnectVideoStreamToSender(VideoStreamDetails videoStreamDetails)
        {
            return true;
        }

        public bool ConnectAudioStreamToSender(AudioStreamDetails audioStreamDetails)
        {
            return true;
        }

        public bool SetButtonsLock(bool isLocked)
        {
            return true;
        }

        public bool SetLocateDevice(bool enable)
        {
            return true;
        }

        public bool SetIgmpControl(IgmpControl controlSetting)
        {
            return true;
        }

        public bool SetHostname(string hostname)
        {
            return true;
        }

        public bool SetOtherSettings(OtherSettings otherSettings)
        {
            return true;
        }

        public bool SetControlSettings(TelemetryControlSettings controlSettings)
        {
            return true;
        }

        public bool SetNmosNodeInterface(int interfaceId)
        {
            return true;
        }

        public bool SetNmosNodeInterface(int interfaceId, int portId)
        {
            return true;
        }

        public bool SetNmosNodeNameDescription(string nodeName, string nodeDescription)
        {
            return true;
        }

        public bool SetNmosRegistryServerSettings(
            NmosRegistryServerSelectionType discoveryMode, NmosApiVersion nmosVersion, bool isSecured, string? host, int? port)
        {
            return true;
        }

        public bool SetNmosEnabled(bool isEnabled)
        {
            return true;
        }

        public bool SetPtpEnabled(bool isEnabled)
        {
            return true;
        }

        public bool SetPtpSettings(
            PtpMode discoveryMode,
            bool isIPv6,
            int domain,
            int logSyncInterval,
            int logAnnounceInterval,
            int logDelayReqInterval,
            bool isDelayReqEnabled,
            int priority1,
            int priority2)
        {
            return true;
        }

        public bool SetStreamRoutingSettings(StreamType streamType, int index, string? destAddress, int? destPort, string? redundancyDestAddress, int? redundancyDestPort)
        {
            return true;
        }

        public bool SetStreamState(StreamType streamType, int index, bool isEnabled)
        {
            return true;
        }

        public ReturnCode WaitForStreamState(StreamType streamType, int index, bool isEnabled, int timeout)
        {
            return ReturnCode.OK;
        }

        public bool SetVideoStreamQuality(int streamIndex, bool isCompressionEnabled, int hdBitrate, int uhdBitrate, bool isJpegXs)
        {
            return true;
        }

        /// <summary>
        /// Returns the shared 1024-byte buffer, not the 128-byte EDIDs held in CurrentHdmiStatus.
        /// </summary>
        public byte[] ReadOutputEdidSetting()
        {
            return DefaultEdid;
        }

        public byte[] ReadOutputEdidStatus()
        {
            return DefaultEdid;
        }

        public bool SetEdid(int connector, byte[] newEdid)
        {
            return true;
        }

        /// <summary>
        /// Null tells callers no diagnostic status is available.
        /// </summary>
        public (bool isNmosResourcesRegistered, int reserved, ServerStatus registryServer, ServiceStatus[] servicesStatus)? GetDiagnosticDeviceStatus()
        {
            return null;
        }

        public TelemetryInfo? GetR5StreamingData()
        {
            return null;
        }

        /// <summary>
        /// Always Digital, because SetAudioSource stores nothing.
        /// </summary>
        public AudioSource GetAudioSource()
        {
            return AudioSource.Digital;
        }

        public bool SetAudioSource(AudioSource audioSource)
        {
            return true;
        }

        public bool ShowOverlay(uint width, uint height, uint top, uint left, bool halfOpacity)
        {
            return true;
        }

        public bool HideOverlay()
        {
            return true;
        }

        /// <summary>
        /// C# requires out parameters to be assigned on every path, so 1920 by 1080 is filled in,
        /// but the false result tells callers no forced size applies.
        /// </summary>
        public bool GetForcedDisplaySize(out uint width, out uint height)
        {
            width = 1920U;
            height = 1080U;
            return false;
        }

        /// <summary>
        /// Reports a successful query of a disabled stream for every type and index.
        /// </summary>
        public bool TryGetStreamState(StreamType streamType, int index, out bool isEnabled)
        {
            isEnabled = false;
            return true;
        }

        public bool SetVolume(int volume)
        {
            return true;
        }

        public bool SetMute(bool isMute)
        {
            return true;
        }

        /// <summary>
        /// Neither the key dictionary nor the stream-to-key mapping is read.
        /// </summary>
        public ReturnCode ConfigurePrivacy(Dictionary<ulong, byte[]> pskByIds, Dictionary<StreamType, ulong> pskIdsByEncryptedStream)
        {
            return ReturnCode.OK;
        }

        public ReturnCode EnablePrivacyOnStream(StreamType streamType, int index, bool enablePrivacy)
        {
            return ReturnCode.OK;
        }

        public ReturnCode SetPassThroughEnable(bool enable)
        {
            return ReturnCode.OK;
        }

        /// <summary>
        /// True whatever SetPassThroughEnable was given.
        /// </summary>
        public bool GetPassThroughEnable()
        {
            return true;
        }

        public bool SetStreamRedundancy(StreamType streamType, int index, bool isEnabled)
        {
            return true;
        }

        /// <summary>
        /// Like TryGetStreamState: the query succeeds and redundancy reads as off.
        /// </summary>
        public bool TryGetStreamRedundancy(StreamType streamType, int index, out bool isEnabled)
        {
            isEnabled = false;
            return true;
        }

        /// <summary>
        /// None of the USB sender, key or IV arguments are kept.
        /// </summary>
        public ReturnCode SetUSBSettings(string senderIP, uint senderPort, ulong pskId, byte[] keyGenerator, ulong iv, uint keyVersion)
        {
            return ReturnCode.OK;
        }

        public ReturnCode SetUSBEnable(bool isEnabled)
        {
            return ReturnCode.OK;
        }
    }
}
