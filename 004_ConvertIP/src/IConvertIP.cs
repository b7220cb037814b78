using ConvertIP.Types;

namespace ConvertIP
{
    /// <summary>
    /// Main control surface of the box; Initialize must succeed before any other member is used.
    /// </summary>
    public interface IConvertIP
    {
        /// <summary>
        ///     Call first before any other actions
        /// </summary>
        bool Initialize();

        public PtpSettings GetPtpSettings();
        public bool SetPtpEnabled(bool isEnabled);
        /// <summary>
        /// Domain, priorities and the log intervals are passed through as plain ints, with no range
        /// check at this level.
        /// </summary>
        public bool SetPtpSettings(
            PtpMode discoveryMode, bool isIPv6, int domain, int logSyncInterval,
            int logAnnounceInterval, int logDelayReqInterval, bool isDelayReqEnabled,
            int priority1, int priority2);

        /// <summary>
        /// Returns network and PTP status as one pair, so both are read in the same call.
        /// </summary>
        public (IList<NetworkInterface>, PtpStatus) GetNetworkAndPtpStatus();

        /// <summary>
        /// The string overloads take an SDP description, while the overloads below take structured
        /// stream details.
        /// </summary>
        public bool ConnectVideoStreamToSender(string videoSdp);
        public bool ConnectAudioStreamToSender(string audioSdp);

        /// <summary>
        ///     Call to connect the Video Rx stream. Stream must be enabled and address supplied
        /// </summary>
        /// <returns>True on success</returns>
        public bool ConnectVideoStreamToSender(VideoStreamDetails videoStreamDetails);

        public bool ConnectAudioStreamToSender(AudioStreamDetails audioStreamDetails);

        /// <summary>
        /// The out value is meaningful only when this returns true.
        /// </summary>
        public bool GetVideoStreamDetails(out VideoStreamDetails videoStreamDetails);

        /// <summary>
        /// streamIndex selects which audio stream; the R5StreamIndexes constants give the fixed
        /// indexes.
        /// </summary>
        public bool GetAudioStreamDetails(int streamIndex, out AudioStreamDetails audioStreamDetails);

        public bool SetStreamState(StreamType streamType, int index, bool isEnabled);

        /// <summary>
        /// Try pattern: isEnabled holds a usable value only when this returns true.
        /// </summary>
        public bool TryGetStreamState(StreamType streamType, int index, out bool isEnabled);

        /// <summary>
        /// timeout is an int with no unit in the signature; a timed-out wait is reported as
        /// ReturnCode.FailTimeout.
        /// </summary>
        public ReturnCode WaitForStreamState(StreamType streamType, int index, bool isEnabled, int timeout);

        /// <summary>
        /// A null result means the settings could not be read; the addresses inside may also be
        /// null.
        /// </summary>
        public (string? DestinationIp, int DestinationPort, string? RedundancyDestinationIp, int RedundancyDestinationPort)? GetStreamRoutingSettings(StreamType streamType, int index);

        /// <summary>
        /// Null arguments are allowed for each address and port independently.
        /// </summary>
        public bool SetStreamRoutingSettings(StreamType streamType, int index, string? destAddress, int? destPort, string? redundancyDestAddress, int? redundancyDestPort);

        /// <summary>
        /// VideoCodec is a Flags enum, so Codec may hold more than one bit.
        /// </summary>
        public (VideoCodec Codec, int BitrateHD, int BitrateUHD) GetVideoStreamQuality(int streamIndex);

        /// <summary>
        /// Separate HD and UHD bitrates are given; isJpegXs chooses between the compressed codecs.
        /// </summary>
        public bool SetVideoStreamQuality(int streamIndex, bool isCompressionEnabled, int hdBitrate, int uhdBitrate, bool isJpegXs);

        public bool SetLocateDevice(bool enable);

        /// <summary>
        /// Null means the state could not be read, distinct from false.
        /// </summary>
        public bool? GetLocateDevice();

        /// <summary>
        /// Function allocated for a customers unit only, not support for ConvertIP-R5 AV-over-IP
        /// </summary>
        public bool SetButtonsLock(bool isLocked);

        /// <summary>
        /// Function allocated for a customers unit only, not support for ConvertIP-R5 AV-over-IP
        /// </summary>
        public bool? GetButtonsLocked();

        /// <returns>NodeName, NodeDescription, IP address on selected interface, PortId</returns>
        public (string Label, string Description, string InterfaceName, int Port)? GetNmosNodeSettings();

        /// <summary>
        /// Node name and description are set together in one call.
        /// </summary>
        public bool SetNmosNodeNameDescription(string nodeName, string nodeDescription);

        public bool SetNmosNodeInterface(int interfaceId);

        /// <summary>
        /// Overload that sets the port id along with the interface; the one-argument form leaves
        /// the port unspecified.
        /// </summary>
        public bool SetNmosNodeInterface(int interfaceId, int portId);


        /// <summary>
        /// Null on read failure; ServicesStatus holds one entry per reported service.
        /// </summary>
        public (bool isNmosResourcesRegistered, int reserved, ServerStatus registryServer, ServiceStatus[] servicesStatus)? GetDiagnosticDeviceStatus();

        public TelemetryInfo GetR5StreamingData();

        /// <summary>
        /// Port is nullable so that a missing port can be told apart from a given one.
        /// </summary>
        public (bool IsEnabled, NmosRegistryServerSelectionType SelectionType, NmosApiVersion ApiVersion, string Host, int? Port)?
            GetNmosRegistryServerSettings();

        /// <summary>
        /// isSecured is passed here but is not part of the tuple returned by the getter above.
        /// </summary>
        public bool SetNmosRegistryServerSettings(
            NmosRegistryServerSelectionType discoveryMode, NmosApiVersion nmosVersion,
            bool isSecured, string host, int? port);

        /// <summary>
        /// This function doesn't exist in current code
        /// </summary>
        public bool SetNmosEnabled(bool isEnabled);

        public bool SetIgmpControl(IgmpControl controlSetting);

        public bool SetHostname(string hostname);

        /// <summary>
        /// connector selects the output; newEdid holds the raw EDID bytes.
        /// </summary>
        public bool SetEdid(int connector, byte[] newEdid);

        public byte[] ReadOutputEdidSetting();

        /// <summary>
        ///     Currently unused, use GetR5StreamingData instead
        /// </summary>
        public byte[] ReadOutputEdidStatus();

        public bool SetOtherSettings(OtherSettings otherSettings);

        public bool SetControlSettings(TelemetryControlSettings controlSettings);

        public AudioSource GetAudioSource();

        public bool SetAudioSource(AudioSource audioSource);

        /// <summary>
        ///     Sets overlay settings.
        /// </summary>
        /// <param name="width">Width of the overlay over the default display</param>
        /// <param name="height">Height of the overlay over the default display</param>
        /// <param name="top">Position relative from the top of where the overlay will be placed over the default display</param>
        /// <param name="left">Position relative from the left of where the overlay will be placed over the default display</param>
        /// <param name="halfOpacity">Halves the opacity of the contents</param>
        public bool ShowOverlay(uint width, uint height, uint top, uint left, bool halfOpacity = false);

        /// <summary>
        ///     Hides overlay
        /// </summary>
        public bool HideOverlay();

        public bool GetForcedDisplaySize(out uint width, out uint height);

        public bool SetVolume(int newVolume);
        public bool SetMute(bool isMute);

        /// <summary>
        /// Maps key ids to key bytes, then each encrypted stream type to one key id, so every id in
        /// the second map is expected to be a key in the first.
        /// </summary>
        public ReturnCode ConfigurePrivacy(Dictionary<ulong, byte[]> pskByIds, Dictionary<StreamType, ulong> pskIdsByEncryptedStream);

        /// <summary>
        /// Turns encryption on or off for one stream, using the keys given to ConfigurePrivacy.
        /// </summary>
        public ReturnCode EnablePrivacyOnStream(StreamType streamType, int index, bool enablePrivacy);

        public ReturnCode SetPassThroughEnable(bool enable);
        public bool GetPassThroughEnable();

        public bool SetStreamRedundancy(StreamType streamType, int index, bool isEnabled);
        public bool TryGetStreamRedundancy(StreamType streamType, int index, out bool isEnabled);

        /// <summary>
        /// Sender address, PSK id, key generator bytes, IV and key version are set together for the
        /// USB link.
        /// </summary>
        public ReturnCode SetUSBSettings(string senderIP, uint senderPort, ulong pskId, byte[] keyGenerator, ulong iv, uint keyVersion);

        public ReturnCode SetUSBEnable(bool isEnabled);
    }
}
