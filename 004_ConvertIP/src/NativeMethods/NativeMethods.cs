/*
 * Mirrors a native device API in managed form: size limits, status and option enums, and
 * fixed-layout structs that the marshaler copies to and from unmanaged memory. Every struct is
 * declared with Pack = 1, so the field order, the field types and the SizeConst of each inline
 * array or string alone decide every byte offset. Adding, removing or resizing a field shifts all
 * later fields and must be mirrored in the unmanaged definition. Larger records are built by
 * nesting smaller ones inline, such as Cip_Status holding Cip_VideoStatus, Cip_NetworkInfo and
 * Cip_Usb, and every stream record starting with Cip_BaseStream. Most structs override ToString to
 * render their fields as one line of text for logging.
 */
using System.Runtime.InteropServices;
using System.Net;
using System.Linq;
using System;

#pragma warning disable CA1069 // Enums values should not be duplicated

namespace ConvertIP.NativeMethods
{
    /// <summary>
    /// Holds no instance state of its own; it only groups the nested constants, enums and structs,
    /// which callers reach as NativeMethods members.
    /// </summary>
    internal class NativeMethods
    {


        /// <summary>
        /// The counts below serve as SizeConst for inline arrays, so each one fixes how many
        /// elements, and therefore bytes, a struct reserves; changing a value resizes every struct
        /// that uses it. This one sizes Cip_Status.m_aoNetworks and Cip_NetworkConfigs.m_aoNetwork
        /// at three entries, and, minus one, Cip_TelemetryInfo.m_auiIgmpQueryCounter at two.
        /// </summary>
        public const uint CIPAPI_MAX_NETWORK_INTERFACES = 3;
        /// <summary>
        /// Sizes the m_abVideoPresent flag array in Cip_Status at four 4-byte BOOLs; the m_aoVideo
        /// status array beside it is declared with the literal 16 instead.
        /// </summary>
        public const uint CIPAPI_MAX_VIDEO = 4;
        /// <summary>
        /// Sizes both m_abNetAudioPresent and m_abAudioPresent in Cip_Status, four BOOLs each, 16
        /// bytes per array.
        /// </summary>
        public const uint CIPAPI_MAX_AUDIO = 4;
        public const uint CIPAPI_MAX_ANC = 0;
        public const uint CIPAPI_MAX_USB = 4;
        public const uint CIPAPI_NMOS_SERVER_MAX = 16;
        /// <summary>
        /// Sizes the EDID override, size and version arrays in Cip_VideoIn and Cip_VideoOut, so
        /// each of those arrays holds exactly one entry.
        /// </summary>
        public const uint CIPAPI_MAX_CUSTOM_EDID = 1;
        public const uint CIPAPI_NMOS_MAX_STREAMS = 16;
        /// <summary>
        /// Byte length of every Edid buffer and of both EDID buffers in Cip_CurrentHdmiState; the
        /// buffers always occupy the full 1024 bytes in the layout, and the companion size fields
        /// are separate uint values.
        /// </summary>
        public const uint CIP_MAX_EDID_BUFFER_SIZE = 1024;
        /// <summary>
        /// Capacity of Cip_Certificate.m_auiData; that struct always carries 4000 data bytes
        /// followed by its m_uiSize field.
        /// </summary>
        public const uint MAX_CERTIFICATE_SIZE = 4000;
        public const uint MAX_ALTERNATE_CA_CERTIFICATES = 4;
        public const uint CIP_MAX_KEYS = 16;
        /// <summary>
        /// Number of String64 search domain entries in both IPv4Settings and IPv6Settings, which
        /// makes each of those arrays 256 bytes.
        /// </summary>
        public const uint MAX_SEARCH_DOMAIN = 4;
        public const uint JSON_MAX_NESTED_LEVELS = 10;
        public const uint JSON_LEVEL_IDENTATION = 4;
        public const uint MAX_SENDERS_AND_RECEIVERS = 4;
        public const uint MAX_SENDERS_AND_RECEIVERS_IS_11 = 1;
        public const uint MAX_INPUTS_AND_OUTPUTS = 1;
        /// <summary>
        /// Sizes Cip_BaseStream.m_aoHints, so each stream carries exactly one 64-byte hint string.
        /// </summary>
        public const uint MAX_GROUP_HINTS = 1;
        public const uint MAX_MEDIA_TYPES = 4;
        /// <summary>
        /// Character capacity of the ByValTStr address fields in Cip_Usb and Cip_BaseStream; the
        /// HDCP node id and port id fields in Cip_BaseStream take their sizes from it by
        /// subtraction, 40 - 3 = 37 and 40 - 25 = 15.
        /// </summary>
        public const uint MAX_IP_SIZE = 40;
        public const uint MAX_NETWORK_NUM = 3;
        public const uint MAX_NODE_ENDPOINTS = 4;
        public const uint MAX_NODE_SERVICES = 2;
        public const uint MAX_NODE_INTERFACE = 3;
        public const uint MAX_DEVICE_CONTROL = 4;
        public const uint MAX_DEVICE_INTERFACE_BINDINGS = 3;
        public const uint MAX_SOURCES = 4;
        public const uint MAX_FLOWS = 4;
        public const uint MAX_FLOW_PARENTS = 4;
        public const uint MAX_FLOW_DID_SID = 4;
        public const uint MAX_SOURCE_PARENTS = 2;
        public const uint MAX_CHANNELS = 16;
        public const uint MAX_COMPONENTS = 4;
        public const uint MAX_CONSTRAINT_NUM = 12;
        public const uint MAX_DISCOVERY_HOSTS = 128;
        public const uint MAX_LEGS = 3;
        public const uint MAX_CONSTRAINT_SETS = 4;
        public const uint MAX_NODE_CONSTRAINT_SETS = 4;
        public const uint PEP_KEY_ID_SIZE = 8;
        public const uint PEP_ECDH_PUBLIC_KEY_SIZE = 512;
        public const uint PEP_USE_TEST_VECTOR = 0;
        /// <summary>
        /// Capacity of the protocol and mode strings in PrivacyStreamInfo; as ByValTStr buffers
        /// they hold at most 31 characters, since the last byte is the terminating null.
        /// </summary>
        public const uint PEP_MAX_MODE_STRING_SIZE = 32;
        /// <summary>
        /// Byte length of the key generator arrays in Cip_Usb and PrivacyStreamInfo, and also of
        /// PrivacyStreamInfo.m_oKs.
        /// </summary>
        public const uint PEP_KEY_GENERATOR_SIZE = 16;
        /// <summary>
        /// Byte length of PrivacyStreamInfo.m_oRiv.
        /// </summary>
        public const uint PEP_IV_SIZE = 8;
        public const uint PEP_KEY_VERSION_SIZE = 4;
        /// <summary>
        /// PSK_Info.aPSK is declared with the literal 32, which equals this value.
        /// </summary>
        public const uint PEP_MAX_PSK_SIZE = 32;
        /// <summary>
        /// Number of PSK_Info slots and of key id slots in Cip_Privacy; equals
        /// PrivacyMediaType.Count.
        /// </summary>
        public const uint PEP_MAX_PSK = 4;
        public const uint PEP_MAX_CIP_PSK = 3;
        /// <summary>
        /// Sizes the 16-byte m_auiSenderReceiverId arrays in Cip_Usb and Cip_BaseStream.
        /// </summary>
        public const uint PEP_PRIVACY_KEY_SIZE = 16;
        public const uint PEP_MIN_PSK_SIZE = 16;
        public const uint PEP_AB_LENGTH = 1;

        /// <summary>
        /// Two-valued result code with implicit values, CipRet_Ok as 0 and CipRet_Fail as 1, so a
        /// zero result means success.
        /// </summary>
        public enum Cip_RetCode : uint
        {
            CipRet_Ok,
            CipRet_Fail
        }

        /// <summary>
        /// Service identifiers with explicit hex values from 0x00 to 0x0A; the values are also the
        /// slot numbers counted by USERLOG_SRV_LAST.
        /// </summary>
        public enum Cip_ServiceStatusType : uint
        {
            USERLOG_SRV_WEBSERVER = 0x00,
            USERLOG_SRV_VIDEOSTREAM = 0x01,
            USERLOG_SRV_AUDIOSTREAM = 0x02,
            USERLOG_SRV_ANCSTREAM = 0x03,
            USERLOG_SRV_AUTO_MODE = 0x04,
            USERLOG_SRV_SDP_MODE = 0x05,
            USERLOG_SRV_NTP = 0x06,
            USERLOG_SRV_PTP = 0x07,
            USERLOG_SRV_NMOS_SERVER = 0x08,
            USERLOG_SRV_NMOS_REGISTRY_SERVER = 0x09,
            USERLOG_SRC_HDCP = 0x0A,
            /// <summary>
            /// A count rather than a service: 0x0B is 11, the number of members before it, and it
            /// sizes Cip_DeviceStatus.m_aoServicesStatus.
            /// </summary>
            USERLOG_SRV_LAST = 0x0B
        }

        /// <summary>
        /// Only the first member has an explicit value; each later member takes the previous value
        /// plus one, so the numbers depend purely on declaration order. Inserting, removing or
        /// reordering a member renumbers everything after it and breaks agreement with the numbers
        /// the unmanaged side reports. The video stream messages appear in several separate runs
        /// rather than one block, and that order has to stay as it is.
        /// </summary>
        public enum Cip_ServiceStatusMessage : uint
        {
            /// <summary>
            /// Zero is also what a zero-filled Cip_ServiceStatus.m_eMessage decodes to.
            /// </summary>
            USERLOG_MSG_NO_STATUS = 0x00,

            /// <summary>
            /// The webserver group takes the values 1 to 5.
            /// </summary>
            USERLOG_MSG_WEBSERVER_INVALID_PRIVATEKEY_MF_FALLBACK,
            USERLOG_MSG_WEBSERVER_INVALID_CERTIFICATE_MF_FALLBACK,
            USERLOG_MSG_WEBSERVER_UNEXPECTED_ERROR_MF_FALLBACK,
            USERLOG_MSG_WEBSERVER_UNEXPECTED_ERROR,
            USERLOG_MSG_WEBSERVER_SUCCESS,

            /// <summary>
            /// First registration message, value 6; the registration group runs from 6 to 22.
            /// </summary>
            USERLOG_MSG_REGISTRATION_IN_PROGRESS,
            USERLOG_MSG_REGISTRATION_CANNOT_USE_LINKLOCAL,
            USERLOG_MSG_REGISTRATION_INVALID_CERTIFICATE,
            USERLOG_MSG_REGISTRATION_UNEXPECTED_ERROR,
            USERLOG_MSG_REGISTRATION_CANNOT_RESOLVE_REGISTER_SERVER,
            USERLOG_MSG_REGISTRATION_SUCCESS,
            USERLOG_MSG_REGISTRATION_HEARTBEAT_TIMEOUT,
            USERLOG_MSG_REGISTRATION_NODE_FAILED,
            USERLOG_MSG_REGISTRATION_DEVICE_FAILED,
            USERLOG_MSG_REGISTRATION_SENDERS_FAILED,
            USERLOG_MSG_REGISTRATION_RECEIVERS_FAILED,
            USERLOG_MSG_REGISTRATION_SOURCES_FAILED,
            USERLOG_MSG_REGISTRATION_FLOWS_FAILED,
            USERLOG_MSG_REGISTRATION_NO_ROOTCA,
            USERLOG_MSG_REGISTRATION_MISSING_CERTIFICATE_CLIENTSVR_MODE,
            USERLOG_MSG_REGISTRATION_CONNECTION_FAILED,
            USERLOG_MSG_REGISTRATION_CONNECTION_FAILED_WITH_DETAILS,

            /// <summary>
            /// The NTP group starts at 23 and runs to 31.
            /// </summary>
            USERLOG_MSG_NTP_DISABLED,
            USERLOG_MSG_NTP_DISABLED_PTP_ENABLED,
            USERLOG_MSG_NTP_IN_PROGRESS,
            USERLOG_MSG_NTP_CANNOT_USE_LINKLOCAL,
            USERLOG_MSG_NTP_DNS_SERVER_NOT_FOUND,
            USERLOG_MSG_NTP_DNS_SERVER_CANNOT_RESOLVE,
            USERLOG_MSG_NTP_UNEXPECTED_ERROR,
            USERLOG_MSG_NTP_TIME_OUT,
            USERLOG_MSG_NTP_SUCCESS,

            /// <summary>
            /// The PTP group takes 32 to 37; these are messages, separate from the Cip_PtpState
            /// values.
            /// </summary>
            USERLOG_MSG_PTP_DISABLED,
            USERLOG_MSG_PTP_LEADER,
            USERLOG_MSG_PTP_NO_LEADER_FOUND,
            USERLOG_MSG_PTP_UNLOCKED,
            USERLOG_MSG_PTP_SUCCESS_LOCKED,
            USERLOG_MSG_PTP_CHANGE_IN_PROGRESS,

            /// <summary>
            /// The auto mode group runs from 38 to 49.
            /// </summary>
            USERLOG_MSG_AUTO_MODE_DISABLED,
            USERLOG_MSG_AUTO_MODE_NEW_CLIENT_CONNECTION,
            USERLOG_MSG_AUTO_MODE_IN_PROGRESS,
            USERLOG_MSG_AUTO_MODE_CANNOT_ACTIVATE_SENDER,
            USERLOG_MSG_AUTO_MODE_CANNOT_GET_SDP,
            USERLOG_MSG_AUTO_MODE_CANNOT_GET_SENDER_ACTIVE_PARAMS,
            USERLOG_MSG_AUTO_MODE_CANNOT_PARSE_SENDER_ACTIVE_PARAMS,
            USERLOG_MSG_AUTO_MODE_PATCH_FAILED,
            USERLOG_MSG_AUTO_MODE_INVALID_TRANSPORT_FILE,
            USERLOG_MSG_AUTO_MODE_GET_RESOURCE_ERROR,
            USERLOG_MSG_AUTO_MODE_PATCH_RESOURCE_ERROR,
            USERLOG_MSG_AUTO_MODE_SUCCESS,

            /// <summary>
            /// The SDP mode group runs from 50 to 64, including three separately numbered invalid
            /// URL variants.
            /// </summary>
            USERLOG_MSG_SDP_MODE_DISABLED,
            USERLOG_MSG_SDP_MODE_IN_PROGRESS,
            USERLOG_MSG_SDP_MODE_INVALID_URL_FORMAT,
            USERLOG_MSG_SDP_MODE_INVALID_URL_FORMAT2,
            USERLOG_MSG_SDP_MODE_INVALID_URL_FORMAT3,
            USERLOG_MSG_SDP_MODE_DNS_SERVER_NOT_FOUND,
            USERLOG_MSG_SDP_MODE_DNS_SERVER_CANNOT_RESOLVE,
            USERLOG_MSG_SDP_MODE_UNEXPECTED_DISCOVERY_ERROR,
            USERLOG_MSG_SDP_MODE_MDNS_CANNOT_RESOLVE,
            USERLOG_MSG_SDP_MODE_HOST_RESOLVED,
            USERLOG_MSG_SDP_MODE_CANNOT_GET_SDP,
            USERLOG_MSG_SDP_MODE_PATCH_FAILED,
            USERLOG_MSG_SDP_MODE_INVALID_TRANSPORT_FILE,
            USERLOG_MSG_SDP_MODE_GET_RESOURCE_ERROR,
            USERLOG_MSG_SDP_MODE_SUCCESS,

            /// <summary>
            /// The NMOS server group takes 65 to 68.
            /// </summary>
            USERLOG_MSG_NMOS_SERVER_DISABLED,
            USERLOG_MSG_NMOS_SERVER_IN_PROGRESS,
            USERLOG_MSG_NMOS_SERVER_INVALID_CERTIFICATE,
            USERLOG_MSG_NMOS_SERVER_SUCCESS,

            /// <summary>
            /// The first video stream run takes 69 to 84; further video stream messages follow
            /// later, after the audio and ancillary groups.
            /// </summary>
            USERLOG_MSG_VIDEOSTREAM_INCOMPATIBLE_MEDIA_TYPE,
            USERLOG_MSG_VIDEOSTREAM_UNSUPPORTED_VIDEO_CODEC,
            USERLOG_MSG_VIDEOSTREAM_NO_COMPRESSION_LICENSE,
            USERLOG_MSG_VIDEOSTREAM_SET_DISPLAY_MODE_FAILED,
            USERLOG_MSG_VIDEOSTREAM_DISPLAY_MODE_NEAREST_DISPLAY_MODE,
            USERLOG_MSG_VIDEOSTREAM_DISPLAY_NOT_SUPPORTED_BY_MONITOR,
            USERLOG_MSG_VIDEOSTREAM_DISPLAY_MODE_NOT_FOUND,
            USERLOG_MSG_VIDEOSTREAM_DISPLAY_NO_SINK,
            USERLOG_MSG_VIDEOSTREAM_PIXELFORMAT_NOT_FOUND,
            USERLOG_MSG_VIDEOSTREAM_NO_SIGNAL_FOUND,
            USERLOG_MSG_VIDEOSTREAM_SET_HDCP_FAILED,
            USERLOG_MSG_VIDEOSTREAM_BLOCKED_HDCP_NOT_ENABLED,
            USERLOG_MSG_VIDEOSTREAM_UNSUPPORTED_CHANGE_IN_REFRESH_RATE,
            USERLOG_MSG_VIDEOSTREAM_FALLBACK_TO_8BITS,
            USERLOG_MSG_VIDEOSTREAM_UNSUPPORTED_RES,
            USERLOG_MSG_VIDEOSTREAM_UNSUPPORTED_ENCRYPTED_CONTENT,

            /// <summary>
            /// The audio stream group takes 85 to 92, then the ancillary group follows at 93 to 98.
            /// </summary>
            USERLOG_MSG_AUDIOSTREAM_SUCCESS,
            USERLOG_MSG_AUDIOSTREAM_INCOMPATIBLE_MEDIA_TYPE,
            USERLOG_MSG_AUDIOSTREAM_UNSUPPORTED_AUDIO_CODEC,
            USERLOG_MSG_AUDIOSTREAM_NO_SIGNAL_FOUND,
            USERLOG_MSG_AUDIOSTREAM_SET_AUDIO_OUT_FAILED,
            USERLOG_MSG_AUDIOSTREAM_SET_HDCP_FAILED,
            USERLOG_MSG_AUDIOSTREAM_BLOCKED_HDCP_NOT_ENABLED,
            USERLOG_MSG_AUDIOSTREAM_OUTPUT_DELAY_TOO_SMALL,

            USERLOG_MSG_ANCSTREAM_SUCCESS,
            USERLOG_MSG_ANCSTREAM_NO_SIGNAL_FOUND,
            USERLOG_MSG_ANCSTREAM_INCOMPATIBLE_MEDIA_TYPE,
            USERLOG_MSG_ANCSTREAM_VIDEOSTREAM_MUST_BE_ACTIVE,
            USERLOG_MSG_ANCSTREAM_IPMX_NOT_SUPPORTED,
            USERLOG_MSG_ANCSTREAM_FRAME_RATE_MISMATCH,

            /// <summary>
            /// A second run of video stream messages takes 99 to 102.
            /// </summary>
            USERLOG_MSG_VIDEOSTREAM_CANNOT_CAPTURE_420,
            USERLOG_MSG_VIDEOSTREAM_SET_PASSTHROUGH_FAILED,
            USERLOG_MSG_VIDEOSTREAM_SOURCE_CHANGE_WHILE_SET_PASSTHROUGH,
            USERLOG_MSG_VIDEOSTREAM_VIDEO_IN_FAILED,

            /// <summary>
            /// Sits alone between the video and audio runs, so its value is 103.
            /// </summary>
            USERLOG_MSG_VIDEOSTREAM_SUCCESS,

            /// <summary>
            /// More audio messages, 104 to 106, placed after the video success message rather than
            /// with the earlier audio group.
            /// </summary>
            USERLOG_MSG_AUDIOSTREAM_SET_AUDIO_IN_FAILED,
            USERLOG_MSG_AUDIOSTREAM_AUDIO_IN_FAILED,
            USERLOG_MSG_AUDIOSTREAM_OVERRIDE_AUDIO_PKTIME,

            /// <summary>
            /// A third video stream run, 107 to 114, followed by a fourth run from 115 to 129.
            /// </summary>
            USERLOG_MSG_VIDEOSTREAM_NO_MEDIA_CONNECTED,
            USERLOG_MSG_VIDEOSTREAM_PTP_MASTER_FOUND_BUT_CANNOT_LOCK,
            USERLOG_MSG_VIDEOSTREAM_PTP_MASTER_NOT_FOUND,
            USERLOG_MSG_VIDEOSTREAM_PTP_CHANGE_IN_PROGRESS,
            USERLOG_MSG_VIDEOSTREAM_OVER_BANDWITH_LIMIT,
            USERLOG_MSG_VIDEOSTREAM_CANNOT_INTERLACE_OR_DEINTERLACE,
            USERLOG_MSG_VIDEOSTREAM_CANNOT_CHANGE_THE_REFRESH_RATE_WITH_THIS_CODEC,
            USERLOG_MSG_VIDEOSTREAM_UNSUPPORTED_CODEC,

            USERLOG_MSG_VIDEOSTREAM_UNEXPECTED_ERROR,
            USERLOG_MSG_VIDEOSTREAM_CUSTOM_EDID_OVERRIDE_NOT_UPLOADED,
            USERLOG_MSG_VIDEOSTREAM_UNICAST_ADDRESSES_ARE_NOT_SUPPORTED,
            USERLOG_MSG_VIDEOSTREAM_INVALID_GATEWAY_ADDRESS,
            USERLOG_MSG_VIDEOSTREAM_INVALID_DESTINATION_ADDRESS,
            USERLOG_MSG_VIDEOSTREAM_CANNOT_RESOLVE_MAC_ADDRESS,
            USERLOG_MSG_VIDEOSTREAM_STREAMING_NOT_SUPPORTED_420,
            USERLOG_MSG_VIDEOSTREAM_STREAMING_NOT_SUPPORTED_444,
            USERLOG_MSG_VIDEOSTREAM_STREAMING_NOT_SUPPORTED_422_8,
            USERLOG_MSG_VIDEOSTREAM_STREAMING_NOT_SUPPORTED_12BITS,
            USERLOG_MSG_VIDEOSTREAM_STREAMING_NOT_SUPPORTED_RES,
            USERLOG_MSG_VIDEOSTREAM_INVALID_SDP_FILE,
            USERLOG_MSG_VIDEOSTREAM_UNSUPPORTED_BT2020_CONVERSION,
            USERLOG_MSG_VIDEOSTREAM_INVALID_TRANSPORT_PARAM,
            USERLOG_MSG_VIDEOSTREAM_SET_HDCP_NOT_ENABLED,

            /// <summary>
            /// HDCP messages take 130 to 138.
            /// </summary>
            USERLOG_MSG_HDCP_MODE_ENABLED_AND_AUTHENTICATED,
            USERLOG_MSG_HDCP_MODE_ENABLED_AND_AUTHENTICATED_1_4,
            USERLOG_MSG_HDCP_MODE_ENABLED_AND_AUTHENTICATED_2_2,
            USERLOG_MSG_HDCP_MODE_1_4,
            USERLOG_MSG_HDCP_MODE_2_2,
            USERLOG_MSG_HDCP_MODE_NONE,
            USERLOG_MSG_HDCP_MODE_NOT_AUTHENTICATED,
            USERLOG_MSG_HDCP_MODE_NOT_SUPPORTED,
            USERLOG_MSG_HDCP_MODE_SUPPORTED,

            /// <summary>
            /// Mixed clock, sync, latency and privacy messages take 139 to 143.
            /// </summary>
            USERLOG_MSG_PTP_INCOMPATIBLE_CLOCK_IDENTITY,
            USERLOG_MSG_AUDIO_VIDEO_INCOMPATIBLE_CLOCK_IDENTITY,
            USERLOG_MSG_AUDIO_VIDEO_INCOMPATIBLE_SYNC_TYPE,
            USERLOG_MSG_ST2110_STREAM_LOW_LATENCY_DISABLED,
            USERLOG_MSG_PRIVACY_KEY_NOT_AVAILABLE,

            /// <summary>
            /// One past the last real message, so its value, 144, equals the number of messages
            /// before it.
            /// </summary>
            USERLOG_MSG_LAST
        }

        /// <summary>
        /// Explicit levels 0 to 3 used by Cip_TelemetryControl.m_eCaptureRejectedPackets; zero
        /// turns capture off.
        /// </summary>
        public enum Cip_CaptureRejectPackets : uint
        {
            CAPTURE_REJECTED_PACKETS_DISABLED = 0x00,
            CAPTURE_REJECTED_PACKETS_LOW = 0x01,
            CAPTURE_REJECTED_PACKETS_MEDIUM = 0x02,
            CAPTURE_REJECTED_PACKETS_HIGH = 0x03,
        }

        /// <summary>
        /// Used by Cip_MasterEnable.m_eConnectionMode; the values run 0 to 3 in declaration order,
        /// MANUAL being what a zero-filled struct carries.
        /// </summary>
        public enum Cip_ConnectionMode : uint
        {
            MANUAL = 0,
            SDP,
            QUICK_CONNECT,
            NMOS
        }

        /// <summary>
        /// Reported in Cip_Caps.m_eConnectorType; zero means unknown. It is a separate enum from
        /// XwConnectorType, whose numbering differs: HDMI is 1 here and 2 there, so values cannot
        /// be cast from one to the other.
        /// </summary>
        public enum Cip_ConnectorType : uint
        {
            CONNECTOR_TYPE_UNKNOWN = 0,
            CONNECTOR_TYPE_HDMI,
            CONNECTOR_TYPE_SDI,
            CONNECTOR_TYPE_HDBT
        }

        /// <summary>
        /// Used by Cip_NetworkConfigs.m_oIgmpControl; IGMP_NONE is 0, IGMP_VER_2 is 1 and
        /// IGMP_VER_3 is 2, so the stored value is not the protocol version number itself.
        /// </summary>
        public enum Cip_IgmpControl : uint
        {
            IGMP_NONE = 0,
            IGMP_VER_2,
            IGMP_VER_3
        }

        /// <summary>
        /// The only enum here with a signed int base; its values 0, 1 and 2 match the three slots
        /// sized by CIPAPI_MAX_NETWORK_INTERFACES, so a value cast to int selects one entry of
        /// m_aoNetworks or m_aoNetwork.
        /// </summary>
        public enum Cip_NetworkIndex : int
        {
            HM_MANAGEMENT = 0,
            HM_MEDIA_0,
            HM_MEDIA_1
        }

        /// <summary>
        /// Used by Cip_Caps.m_eMediaNetworkSpeed and Cip_NetworkInfo.m_oSfpHardwareDetectedSpeed.
        /// The ordinal grows as speed drops, 25G being 1 and 1G being 4, and 0 is unknown, so
        /// comparing raw values does not rank speeds.
        /// </summary>
        public enum Cip_NetworkSpeed : uint
        {
            NETWORK_SPEED_UNKNOWN = 0,
            NETWORK_SPEED_25G,
            NETWORK_SPEED_10G,
            NETWORK_SPEED_2G5,
            NETWORK_SPEED_1G
        }

        /// <summary>
        /// Ordinal values rather than version numbers: NMOS_API_VER_1_2 is 3, and 0 means no
        /// version.
        /// </summary>
        public enum Cip_NmosAPIVersion : uint
        {
            NMOS_API_VER_NONE = 0,
            NMOS_API_VER_1_0,
            NMOS_API_VER_1_1,
            NMOS_API_VER_1_2,
            NMOS_API_VER_1_3
        }

        /// <summary>
        /// Used by Cip_AudioStream.m_eAudioFormat; L16 is 0, L20 is 1, L24 is 2 and AES3_RAW is 3.
        /// </summary>
        public enum Cip_NmosAudioFormat : uint
        {
            NMOS_AUDIO_FMT_L16 = 0,
            NMOS_AUDIO_FMT_L20,
            NMOS_AUDIO_FMT_L24,
            NMOS_AUDIO_FMT_AES3_RAW
        }

        /// <summary>
        /// Shared by Cip_VideoIn and Cip_VideoOut as m_eNoSignalOption; the values run 0 to 5 in
        /// declaration order, MESSAGE being what a zero-filled struct carries.
        /// </summary>
        public enum Cip_NoSignalOption : uint
        {
            NOSIGNAL_OPTION_MESSAGE = 0,
            NOSIGNAL_OPTION_NO_OUTPUT,
            NOSIGNAL_OPTION_BITMAP,
            NOSIGNAL_OPTION_BLANK,
            NOSIGNAL_OPTION_LAST_FRAME,
            NOSIGNAL_OPTION_BLANKING_ON
        }

        /// <summary>
        /// Used by Cip_Overlay.m_eOpacity; FULL is 0 and HALF is 1.
        /// </summary>
        public enum Cip_OverlayOpacity : uint
        {
            FULL = 0,
            HALF
        }

        /// <summary>
        /// The configured mode, held in Cip_PtpControl.m_eMode; Cip_PtpState below is the separate
        /// runtime state reported in Cip_Status.m_eState.
        /// </summary>
        public enum Cip_PtpMode : uint
        {
            PTP_MODE_FOLLOWER = 0,
            PTP_MODE_BMC,
            PTP_MODE_LEADER
        }

        /// <summary>
        /// States run 0 to 7. The five follower states are contiguous from 2 to 6, so a check of 2
        /// &lt;= value &lt;= 6 identifies any follower state, while 7 marks a change in progress.
        /// </summary>
        public enum Cip_PtpState : uint
        {
            PTP_STATE_DISABLED = 0,
            PTP_STATE_LEADER,
            PTP_STATE_FOLLOWER_NO_LEADER_FOUND,
            PTP_STATE_FOLLOWER_UNLOCKED,
            PTP_STATE_FOLLOWER_LOCKING_IN_RESET,
            PTP_STATE_FOLLOWER_LOCKING_IN_PROGRESS,
            PTP_STATE_FOLLOWER_LOCKED,
            PTP_STATE_CHANGE_IN_PROGRESS
        }

        /// <summary>
        /// Stored in Cip_NmosServerApiConfig.m_oSelectionType; Disabled is 0 and the other modes
        /// follow in order up to Selected at 5.
        /// </summary>
        public enum Cip_RegistryServerSelectionType : uint
        {
            Disabled = 0,
            DNS_MDNS,
            DNS,
            MDNS,
            Manual,
            Selected
        }

        /// <summary>
        /// Shared by Cip_FrameRateDesc, Cip_VideoOut and Cip_VideoStream as m_eScan; progressive is
        /// 0.
        /// </summary>
        public enum Cip_ResolutionScan : uint
        {
            SCAN_PROGRESSIVE = 0,
            SCAN_INTERLACED
        }

        /// <summary>
        /// Identifies one key or certificate slot. Values run from 0 with no gaps, so the sentinel
        /// at the end equals the number of slots. Used by the m_eSelectPrivateKey fields of
        /// Cip_NmosServerApiConfig, Cip_NmosRegisterServer and Cip_Other.
        /// </summary>
        public enum Cip_SelectCertificate : uint
        {
            HM_MANUFACTURER_RSA_SERVER_PRIVATE_KEY = 0,
            HM_MANUFACTURER_RSA_SERVER_CERTIFICATE,
            HM_MANUFACTURER_RSA_CLIENT_PRIVATE_KEY,
            HM_MANUFACTURER_RSA_CLIENT_CERTIFICATE,
            HM_MANUFACTURER_RSA_CA_CERTIFICATE,
            HM_MANUFACTURER_ECDSA_SERVER_PRIVATE_KEY,
            HM_MANUFACTURER_ECDSA_SERVER_CERTIFICATE,
            HM_MANUFACTURER_ECDSA_CLIENT_PRIVATE_KEY,
            HM_MANUFACTURER_ECDSA_CLIENT_CERTIFICATE,
            HM_MANUFACTURER_ECDSA_CA_CERTIFICATE,
            /// <summary>
            /// The customer RSA entries start at 10, right after the ten manufacturer entries.
            /// </summary>
            HM_CUSTOMER_RSA_SERVER_PRIVATE_KEY,
            HM_CUSTOMER_RSA_SERVER_CERTIFICATE,
            HM_CUSTOMER_RSA_CLIENT_PRIVATE_KEY,
            HM_CUSTOMER_RSA_CLIENT_CERTIFICATE,
            HM_CUSTOMER_RSA_CA_CERTIFICATE,
            /// <summary>
            /// The trusted RSA alternates take 15 to 18; four per key type, matching
            /// MAX_ALTERNATE_CA_CERTIFICATES.
            /// </summary>
            HM_TRUSTED_RSA_CA_CERTIFICATE_ALT0,
            HM_TRUSTED_RSA_CA_CERTIFICATE_ALT1,
            HM_TRUSTED_RSA_CA_CERTIFICATE_ALT2,
            HM_TRUSTED_RSA_CA_CERTIFICATE_ALT3,
            /// <summary>
            /// The customer ECDSA entries start at 19, and the trusted ECDSA alternates follow at
            /// 24 to 27.
            /// </summary>
            HM_CUSTOMER_ECDSA_SERVER_PRIVATE_KEY,
            HM_CUSTOMER_ECDSA_SERVER_CERTIFICATE,
            HM_CUSTOMER_ECDSA_CLIENT_PRIVATE_KEY,
            HM_CUSTOMER_ECDSA_CLIENT_CERTIFICATE,
            HM_CUSTOMER_ECDSA_CA_CERTIFICATE,
            HM_TRUSTED_ECDSA_CA_CERTIFICATE_ALT0,
            HM_TRUSTED_ECDSA_CA_CERTIFICATE_ALT1,
            HM_TRUSTED_ECDSA_CA_CERTIFICATE_ALT2,
            HM_TRUSTED_ECDSA_CA_CERTIFICATE_ALT3,
            /// <summary>
            /// Count sentinel with the value 28, not a selectable slot.
            /// </summary>
            HM_CERTIFICAT_COUNT
        }

        /// <summary>
        /// Used by m_eSelectEdid in Cip_VideoIn and Cip_VideoOut; custom slot 0 is value 0, which
        /// lines up with the single entry of the m_auiEdidOverrideBuffer arrays.
        /// </summary>
        public enum Cip_SelectEdid : uint
        {
            SELECT_EDID_CUSTOM_0 = 0,
            SELECT_EDID_PASSTHROUGH,
            SELECT_EDID_BASE
        }

        /// <summary>
        /// Reported for each stream in Cip_StreamStatus.m_eState; 0 is DISABLED.
        /// </summary>
        public enum Cip_SignalState : uint
        {
            SIGNAL_DISABLED = 0,
            SIGNAL_ACTIVE,
            SIGNAL_INACTIVE,
            SIGNAL_BLANKED
        }

        /// <summary>
        /// Storage index of the rendered streams in Cip_Get/SetVideoStream and Cip_Get/SetAudioStream,
        /// also the slot of their key id in Cip_Privacy.m_aui64KeyId (same order as PrivacyMediaType).
        /// </summary>
        public enum Cip_StreamIndex : uint
        {
            Render = 0,
            RenderNmosMain = 1,
            /// <summary>
            /// Explicitly 3, which leaves 2 without a name here; in PrivacyMediaType, 3 is USB as
            /// well and 2 is ANC.
            /// </summary>
            Usb = 3
        }

        /// <summary>
        /// Starts at 1, so a zero-filled Cip_BaseStream.m_eStreamType matches no named member; the
        /// six members run from 1 to 6 in declaration order.
        /// </summary>
        public enum Cip_StreamType : uint
        {
            HM_VIDEO_STREAM = 1,
            HM_AUDIO_STREAM,
            HM_ANCILLARY_STREAM,
            HM_ANALOG_AUDIO_STREAM,
            HM_MIC_STREAM,
            HM_USB_STREAM
        }

        /// <summary>
        /// Shared by Cip_VideoIn and Cip_VideoOut as m_eSynchronizationType; IPMX is 0.
        /// </summary>
        public enum Cip_SynchronizationType : uint
        {
            SYNCTYPE_IPMX = 0,
            SYNCTYPE_2110,
            SYNCTYPE_BLACKBURST,
            SYNCTYPE_FREE
        }

        /// <summary>
        /// Used by Cip_Other.m_eTestSignalMode; video only is 0 and audio with video is 1.
        /// </summary>
        public enum Cip_TestSignalMode : uint
        {
            TEST_SIGNAL_MODE_VIDEO = 0,
            TEST_SIGNAL_MODE_AUDIO_VIDEO
        }

        /// <summary>
        /// The two input choices in Cip_VideoStream: 0 takes the pixel format, or, in the next
        /// enum, the resolution, from the input, and 1 forces it.
        /// </summary>
        public enum Cip_VideoInSelectPixelFormat : uint
        {
            VIDEO_IN_PIXELFORMAT_INPUT = 0,
            VIDEO_IN_PIXELFORMAT_FORCE
        }

        public enum Cip_VideoInSelectResolution : uint
        {
            VIDEO_IN_RESOLUTION_INPUT = 0,
            VIDEO_IN_RESOLUTION_FORCE
        }

        /// <summary>
        /// The three output choices in Cip_VideoOut: from the stream (0), from the EDID preference
        /// (1), or forced (2); the resolution enum below uses the same numbering.
        /// </summary>
        public enum Cip_VideoOutSelectPixelFormat : uint
        {
            VIDEO_OUT_PIXELFORMAT_STREAM = 0,
            VIDEO_OUT_PIXELFORMAT_EDID_PREFERENCE,
            VIDEO_OUT_PIXELFORMAT_FORCE
        }

        public enum Cip_VideoOutSelectResolution : uint
        {
            VIDEO_OUT_RESOLUTION_STREAM = 0,
            VIDEO_OUT_RESOLUTION_EDID_PREFERENCE,
            VIDEO_OUT_RESOLUTION_FORCE
        }

        /// <summary>
        /// Reported in Cip_NetworkInfo.m_eNetworkPortState with values 0 to 11; link medium and
        /// speed are folded into one member, so each RJ45 or SFP speed has its own value.
        /// </summary>
        public enum NetworkPortState : uint
        {
            NETWORK_PORT_UNDEFINED = 0,
            NETWORK_PORT_DISCONNECTED,
            NETWORK_PORT_AUTONEG_MODE,
            NETWORK_PORT_RJ45_10M,
            NETWORK_PORT_RJ45_100M,
            NETWORK_PORT_RJ45_1G,
            NETWORK_PORT_RJ45_2G5,
            NETWORK_PORT_SFP_1G,
            NETWORK_PORT_SFP_10G,
            NETWORK_PORT_SFP_25G,
            NETWORK_PORT_SFP_UNSUPPORTED,
            NETWORK_PORT_UNRECOVERABLE_ERR
        }

        /// <summary>
        /// Four bytes: a 16-bit build number followed by one-byte minor and major fields. ToString
        /// prints them major first, so major 2, minor 1, build 305 gives "2.1.305"; read as a
        /// little-endian uint, the major byte is the most significant.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Version
        {
            unsafe public ushort m_uiBuild;
            unsafe public byte m_uiMinor;
            unsafe public byte m_uiMajor;
            public readonly override string ToString()
            {
                return $"{m_uiMajor}.{m_uiMinor}.{m_uiBuild}";
            }
        }

        /// <summary>
        /// Width and height followed by an inline XwColorFmt of five 4-byte enums, 28 bytes in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_VideoDesc
        {
            unsafe public uint m_uiWidth;
            unsafe public uint m_uiHeight;
            unsafe public XwColorFmt m_oColorFmt;
            public readonly override string ToString()
            {
                return $"Width = {m_uiWidth}, " +
                       $"Height = {m_uiHeight}, " +
                       $"ColorFmt = {m_oColorFmt}";
            }
        }

        /// <summary>
        /// Keeps the refresh rate as a numerator and denominator so fractional rates stay exact,
        /// for example 60000 over 1001 for about 59.94. ToString prints both raw numbers and never
        /// divides, so a zero denominator is shown rather than causing an error.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_FrameRateDesc
        {
            unsafe public uint m_uiRefreshRateNum;
            unsafe public uint m_uiRefreshRateDen;
            unsafe public Cip_ResolutionScan m_eScan;
            public readonly override string ToString()
            {
                return $"RefreshRateNum = {m_uiRefreshRateNum}, " +
                       $"RefreshRateDen = {m_uiRefreshRateDen}, " +
                       $"Scan = {m_eScan}";
            }
        }

        /// <summary>
        /// Wraps one 24-byte XwAudioFmt so audio status nests the same way video status does.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_AudioDesc
        {
            unsafe public XwAudioFmt m_oAudioFormat;
            public readonly override string ToString()
            {
                return $"AudioFormat = {m_oAudioFormat}";
            }
        }

        /// <summary>
        /// Eight bytes: sample rate, then bit depth.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_AncillaryDesc
        {
            unsafe public uint m_uiSampleRate;
            unsafe public uint m_uiBitDepth;
            public readonly override string ToString()
            {
                return $"SampleRate = {m_uiSampleRate}, " +
                       $"BitDepth = {m_uiBitDepth}";
            }
        }

        /// <summary>
        /// Resolution, frame rate, a compressed flag and a connection count, laid out back to back
        /// with no padding; Cip_Status embeds one for the frame buffer and an array of 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_VideoStatus
        {
            public Cip_VideoDesc m_oResolutionDesc;
            public Cip_FrameRateDesc m_oFrameRateDesc;
            /// <summary>
            /// UnmanagedType.Bool marshals as a 4-byte integer, not a 1-byte C++ bool, and any
            /// non-zero value reads back as true; every bool field and bool array element in this
            /// file is marshaled that way.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsCompressed;
            unsafe public uint m_uiConnectionCount;
            public readonly override string ToString()
            {

                return $"ResolutionDesc = {m_oResolutionDesc}, " +
                       $"FrameRateDesc = {m_oFrameRateDesc}, " +
                       $"IsCompressed = {m_bIsCompressed}, " +
                       $"ConnectionCount = {m_uiConnectionCount}";
            }
        }

        /// <summary>
        /// Status for one audio slot: its format, then a connection count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_AudioStatus
        {
            public Cip_AudioDesc m_oAudioDesc;
            unsafe public uint m_uiConnectionCount;
            public readonly override string ToString()
            {
                return $"AudioDesc = {m_oAudioDesc}, " +
                       $"ConnectionCount = {m_uiConnectionCount}";
            }
        }

        /// <summary>
        /// One record per stream slot in Cip_Status.m_aoStreams, 16 bytes each: a signal state, a
        /// bit rate in kilobits, a uint and a 4-byte BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_StreamStatus
        {
            unsafe public Cip_SignalState m_eState; 
            unsafe public uint m_uiBitrateKbits;
            unsafe public uint m_uibppX100;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsMaxBpp;
            public readonly override string ToString()
            {
                return $"State = {m_eState}, " +
                       $"BitrateKbits = {m_uiBitrateKbits}, " +
                       $"bppX100 = {m_uibppX100}, " +
                       $"IsMaxBpp = {m_bIsMaxBpp}";
            }
        }

        /// <summary>
        /// Status for one interface: an 8-byte HmMacAddr, the port state, full IPv4 and IPv6
        /// settings inline, a signed temperature and the SFP speed detected in hardware. Cip_Status
        /// carries three of these, one per CIPAPI_MAX_NETWORK_INTERFACES slot.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_NetworkInfo
        {
            public HmMacAddr m_oMacAddress;
            unsafe public NetworkPortState m_eNetworkPortState;
            unsafe public IPv4Settings m_oIPv4Settings;
            unsafe public IPv6Settings m_oIPv6Settings;
#pragma warning restore IDE1006
            /// <summary>
            /// Signed, so readings below zero keep their sign; ToString appends " C" to the value.
            /// </summary>
            unsafe public int m_iTemp;
            unsafe public Cip_NetworkSpeed m_oSfpHardwareDetectedSpeed;
            public readonly override string ToString()
            {
                return $"MacAddress = {m_oMacAddress}, " +
                       $"NetworkPortState = {m_eNetworkPortState}, " +
                       $"IPv4Settings = {m_oIPv4Settings}, " +
                       $"IPv6Settings = {m_oIPv6Settings}, " +
                       $"Temperature = {m_iTemp} C, " +
                       $"SfpHardwareDetectedSpeed = {m_oSfpHardwareDetectedSpeed}";
            }
        }

        /// <summary>
        /// Capability snapshot of 18 BOOLs and 14 counts or enums after a 64-byte hostname, 192
        /// bytes in all. Every field except m_oHostname is annotated get only.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Caps
        {
            unsafe public String64 m_oHostname; // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsGolden; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsSafeMode;// get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsRX; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsMultiviewLicenseInstalled; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsJpegxsLicenseInstalled;// get only
#pragma warning disable IDE1006
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsMultiviewSupported; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsHdcpSupported; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsUncompressedSupported; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsCompressionSupported; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsJpegxsSupported; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsRedundancySupported; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIPv6Supported; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsMultiviewAvailable; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsUncompressedAvailable; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsCompressionAvailable; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsRedundancyAvailable; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIPv6Available; // get only
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIs12BitAvailable; // get only
            unsafe public uint m_uiControlNetworkCount; // get only
            unsafe public Cip_NetworkSpeed m_eMediaNetworkSpeed; // get only
            unsafe public uint m_uiMediaNetworkCount; // get only
            unsafe public Cip_ConnectorType m_eConnectorType; // get only
            unsafe public uint m_uiVideoInCount; // get only
            unsafe public uint m_uiVideoOutCount; // get only
            unsafe public uint m_uiRxVideoStreamCount; // get only
            unsafe public uint m_uiRxAudioStreamCount; // get only
            unsafe public uint m_uiRxAncStreamCount; // get only
            unsafe public uint m_uiRxUsbStreamCount; // get only
            unsafe public uint m_uiTxVideoStreamCount; // get only
            unsafe public uint m_uiTxAudioStreamCount; // get only
            unsafe public uint m_uiTxAncStreamCount; // get only
            unsafe public uint m_uiTxUsbStreamCount; // get only
#pragma warning restore IDE1006
            /// <summary>
            /// Lists every field in declaration order; the enum fields print by member name.
            /// </summary>
            public readonly override string ToString()
            {
                return $"Hostname = {m_oHostname}, " +
                       $"IsGolden = {m_bIsGolden}, " +
                       $"IsSafeMode = {m_bIsSafeMode}, " +
                       $"IsRX = {m_bIsRX}, " +
                       $"IsMultiviewLicenseInstalled = {m_bIsMultiviewLicenseInstalled}, " +
                       $"IsJpegxsLicenseInstalled = {m_bIsJpegxsLicenseInstalled}, " +
                       $"IsMultiviewSupported = {m_bIsMultiviewSupported}, " +
                       $"IsHdcpSupported = {m_bIsHdcpSupported}, " +
                       $"IsUncompressedSupported = {m_bIsUncompressedSupported}, " +
                       $"IsCompressionSupported = {m_bIsCompressionSupported}, " +
                       $"IsJpegxsSupported = {m_bIsJpegxsSupported}, " +
                       $"IsRedundancySupported = {m_bIsRedundancySupported}, " +
                       $"IsIPv6Supported = {m_bIsIPv6Supported}, " +
                       $"IsMultiviewAvailable = {m_bIsMultiviewAvailable}, " +
                       $"IsUncompressedAvailable = {m_bIsUncompressedAvailable}, " +
                       $"IsCompressionAvailable = {m_bIsCompressionAvailable}, " +
                       $"IsRedundancyAvailable = {m_bIsRedundancyAvailable}, " +
                       $"IsIPv6Available = {m_bIsIPv6Available}, " +
                       $"Is12BitAvailable = {m_bIs12BitAvailable}, " +
                       $"ControlNetworkCount = {m_uiControlNetworkCount}, " +
                       $"MediaNetworkSpeed = {m_eMediaNetworkSpeed}, " +
                       $"MediaNetworkCount = {m_uiMediaNetworkCount}, " +
                       $"ConnectorType = {m_eConnectorType}, " +
                       $"VideoInCount = {m_uiVideoInCount}, " +
                       $"VideoOutCount = {m_uiVideoOutCount}, " +
                       $"RxVideoStreamCount = {m_uiRxVideoStreamCount}, " +
                       $"RxAudioStreamCount = {m_uiRxAudioStreamCount}, " +
                       $"RxAncStreamCount = {m_uiRxAncStreamCount}, " +
                       $"RxUsbStreamCount = {m_uiRxUsbStreamCount}, " +
                       $"TxVideoStreamCount = {m_uiTxVideoStreamCount}, " +
                       $"TxAudioStreamCount = {m_uiTxAudioStreamCount}, " +
                       $"TxAncStreamCount = {m_uiTxAncStreamCount}, " +
                       $"TxUsbStreamCount = {m_uiTxUsbStreamCount}";
            }
        }

        /// <summary>
        /// USB link settings: a 40-character ANSI sender address, the server port, a 16-byte key
        /// generator, a 64-bit IV, a key version, a 64-bit key id, an enable BOOL and a 16-byte
        /// sender and receiver id. The layout always reserves SizeConst elements for each byte
        /// array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Usb
        {
            /// <summary>
            /// ByValTStr with the default ANSI character set, so 40 bytes inline; a longer managed
            /// string is cut to 39 characters and a terminating null.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)MAX_IP_SIZE)] unsafe public string m_szSenderIP;
            unsafe public uint m_uiServerPort;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_KEY_GENERATOR_SIZE)] unsafe public byte[] m_aucKeyGenerator; // PEP_KeyGenerator_t
            unsafe public ulong m_uiIV; // 64 bits
            unsafe public uint m_uiKeyVersion;
            unsafe public ulong m_ui64KeyId;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_Enable;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_PRIVACY_KEY_SIZE)] unsafe public byte[] m_auiSenderReceiverId;
            public readonly override string ToString()
            {
                // Byte arrays print as decimal values joined by dashes, so {1, 2, 255} gives
                // "1-2-255"; a null array falls back to Array.Empty and prints as nothing.
                return $"SenderIP = {m_szSenderIP}, " +
                       $"ServerPort = {m_uiServerPort}, " +
                       $"KeyGenerator = {string.Join("-", m_aucKeyGenerator?.ToArray() ?? Array.Empty<byte>())}, " +
                       $"IV = {m_uiIV}, " +
                       $"KeyVersion = {m_uiKeyVersion}, " +
                       $"KeyId = {m_ui64KeyId}, " +
                       $"Enable = {m_Enable}, " +
                       $"SenderReceiverId = {string.Join("-", m_auiSenderReceiverId?.ToArray() ?? Array.Empty<byte>())}";
            }
        };

        /// <summary>
        /// Four 4-byte BOOL flags, 16 bytes; embedded in Cip_Status as m_oButtonStateAction.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_ButtonStateAction
        {
            // status
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bToggleTxRx;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bConfigReset;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bDisplayTestMode;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bSoftReset;
            public readonly override string ToString()
            {
                return $"bToggleTxRx = {m_bToggleTxRx}, " +
                       $"bConfigReset = {m_bConfigReset}, " +
                       $"DisplayTestMode = {m_bDisplayTestMode}, " +
                       $"bSoftReset = {m_bSoftReset} ";
            }
        }

        /// <summary>
        /// Aggregate status read as one block: PTP state and offsets, NMOS and power flags,
        /// temperatures, frame buffer status, presence flags with their status arrays, the stream
        /// and network arrays, then inline USB, master enable, HDMI, button and overlay records.
        /// Its size is the sum of all these parts with no padding, so a change to any nested struct
        /// moves the offsets here too.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Status
        {
            // status
            unsafe public Cip_PtpState m_eState;
            /// <summary>
            /// The sync interval and both offset parts are signed, so negative values can be
            /// reported.
            /// </summary>
            unsafe public int m_iLogSyncInterval;
            unsafe public int m_iOffsetFromMaster_s;
            unsafe public int m_iOffsetFromMaster_ns;
            /// <summary>
            /// Eight raw bytes; ToString renders them as colon-separated two-digit uppercase hex,
            /// so {0x00, 0x1B, 0x21, 0xFF, 0xFE, 0x01, 0x02, 0x03} gives "00:1B:21:FF:FE:01:02:03".
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] unsafe public byte[] m_auiClockIdentity;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsNmosResourcesRegistered;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsPowerOverEthernetPresent;
            /// <summary>
            /// Both temperature fields are unsigned here, unlike the signed
            /// Cip_NetworkInfo.m_iTemp.
            /// </summary>
            unsafe public uint m_iTemperature;
            unsafe public uint m_iTemperatureLimit;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bFrameBufferPresent;
            unsafe public Cip_VideoStatus m_oFrameBuffer;
            /// <summary>
            /// ArraySubType Bool makes each flag 4 bytes, so the four flags take 16 bytes before
            /// the status array that follows.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_VIDEO, ArraySubType = UnmanagedType.Bool)] unsafe public bool[] m_abVideoPresent;
            /// <summary>
            /// The length is the literal 16, not CIPAPI_MAX_VIDEO, so the layout reserves 16
            /// Cip_VideoStatus records after only four presence flags; the audio status arrays
            /// below do the same.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public Cip_VideoStatus[] m_aoVideo;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_AUDIO, ArraySubType = UnmanagedType.Bool)] unsafe public bool[] m_abNetAudioPresent;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public Cip_AudioStatus[] m_aoNetAudio;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_AUDIO, ArraySubType = UnmanagedType.Bool)] unsafe public bool[] m_abAudioPresent;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public Cip_AudioStatus[] m_aoAudio;
            /// <summary>
            /// Sixteen Cip_StreamStatus records, 256 bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] public Cip_StreamStatus[] m_aoStreams;
            /// <summary>
            /// Three Cip_NetworkInfo records, which Cip_NetworkIndex values 0 to 2 address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_NETWORK_INTERFACES)] public Cip_NetworkInfo[] m_aoNetworks;
            public Cip_Usb m_oUsbInfo;
            public Cip_MasterEnable m_oMasterEnable;
            public Cip_CurrentHdmiState m_oHdmiState;
            public Cip_ButtonStateAction m_oButtonStateAction;
            public Cip_Overlay m_oOverlay;
            /// <summary>
            /// Nested values render through their own ToString overrides and arrays are joined with
            /// "| "; the ?? Array.Empty fallbacks make a null array print as nothing.
            /// </summary>
            public readonly override string ToString()
            {
                return $"m_eState = {m_eState}, " +
                       $"LogSyncInterval = {m_iLogSyncInterval}, " +
                       $"OffsetFromMaster_s = {m_iOffsetFromMaster_s}, " +
                       $"OffsetFromMaster_ns = {m_iOffsetFromMaster_ns}, " +
                       $"ClockIdentity = {string.Join(":", (m_auiClockIdentity ?? Array.Empty<byte>()).Select(k => $"{k:X2}"))}, " +
                       $"IsNmosResourcesRegistered = {m_bIsNmosResourcesRegistered}, " +
                       $"IsPowerOverEthernetPresent = {m_bIsPowerOverEthernetPresent}, " +
                       $"Temperature = {m_iTemperature}, " +
                       $"FrameBufferPresent = {m_bFrameBufferPresent}, " +
                       $"FrameBuffer = {m_oFrameBuffer}, " +
                       $"VideoPresent = {string.Join("| ", m_abVideoPresent?.ToArray() ?? Array.Empty<bool>())}, " +
                       $"Video = {string.Join("| ", m_aoVideo)}, " +
                       $"NetAudioPresent = {string.Join("| ", m_abNetAudioPresent?.ToArray() ?? Array.Empty<bool>())}, " +
                       $"NetAudio = {string.Join("| ", m_aoNetAudio?.ToArray() ?? Array.Empty<Cip_AudioStatus>())}, " +
                       $"AudioPresent = {string.Join("| ", m_abAudioPresent?.ToArray() ?? Array.Empty<bool>())}, " +
                       $"Audio = {string.Join("| ", m_aoAudio?.ToArray() ?? Array.Empty<Cip_AudioStatus>())}, " +
                       $"Streams = {string.Join("| ", m_aoStreams?.ToArray() ?? Array.Empty<Cip_StreamStatus>())}, " +
                       $"Networks = {string.Join("| ", m_aoNetworks?.ToArray() ?? Array.Empty<Cip_NetworkInfo>())}" +
                       $"Usb = {m_oUsbInfo}" +
                       $"MasterEnable = {m_oMasterEnable}" +
                       $"HdmiState = {m_oHdmiState}" +
                       $"ButtonState = {m_oButtonStateAction}" +
                       $"OverlayState = {m_oOverlay}";
            }
        }

        /// <summary>
        /// A fixed 4000-byte payload followed by a length field. ToString prints all 4000 bytes as
        /// dash-joined decimals whatever m_uiSize holds, so the text is always long.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Certificate
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)MAX_CERTIFICATE_SIZE)] unsafe public byte[] m_auiData;
            unsafe public uint m_uiSize;
            public readonly override string ToString()
            {
                return $"Data = {string.Join("-", m_auiData?.ToArray() ?? Array.Empty<byte>())}, " +
                       $"Size = {m_uiSize}";
            }
        }

        /// <summary>
        /// Configurable IPv4 and IPv6 settings for one interface, without the MAC, port state and
        /// temperature that Cip_NetworkInfo adds.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_NetworkConfig
        {
            // get, set
            unsafe public IPv4Settings m_oIPv4Settings;
            unsafe public IPv6Settings m_oIPv6Settings;
            public readonly override string ToString()
            {
                return $"IPv4Settings = {m_oIPv4Settings}, " +
                       $"IPv6Settings = {m_oIPv6Settings}";
            }
        }

        /// <summary>
        /// Names and IGMP mode shared by the whole device, followed by three per-interface configs.
        /// The hostname here is a String128, wider than the String64 hostname in Cip_Caps.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_NetworkConfigs
        {
            // get, set
            unsafe public String128 m_szHostname;
            // get, set
            unsafe public String128 m_szServiceName;
            // get, set
            unsafe public Cip_IgmpControl m_oIgmpControl;
            // get, set
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_NETWORK_INTERFACES)] unsafe public Cip_NetworkConfig[] m_aoNetwork;
            /// <summary>
            /// Interface entries are separated by " \|/ "; the doubled backslash in the literal
            /// prints as one.
            /// </summary>
            public readonly override string ToString()
            {
                return $"Hostname = {m_szHostname}, " +
                       $"ServiceName = {m_szServiceName}, " +
                       $"IgmpControl = {m_oIgmpControl}, " +
                       $"Networks = {string.Join(" \\|/ ", m_aoNetwork?.ToArray() ?? Array.Empty<Cip_NetworkConfig>())}";
            }
        }

        /// <summary>
        /// Twelve bytes: a BOOL, the connection mode enum and a version number.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_MasterEnable
        {
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bSdpQuickConnectEnable; // get, set
            unsafe public Cip_ConnectionMode m_eConnectionMode; // get, set
            unsafe public uint m_uiConnectionModeVersion; // get, set
            public readonly override string ToString()
            {
                return $"SdpQuickConnectEnable = {m_bSdpQuickConnectEnable}, " +
                       $"ConnectionMode = {m_eConnectionMode}, " +
                       $"ConnectionModeVersion = {m_uiConnectionModeVersion}";
            }
        }

        /// <summary>
        /// A single 64-byte group name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_NmosInterface
        {
            // get, set
            unsafe public String64 m_oGroupName;
            public readonly override string ToString()
            {
                return $"GroupName = {m_oGroupName}";
            }
        }

        /// <summary>
        /// PTP settings, all annotated get, set. The three interval fields and both priorities are
        /// signed ints, while the domain is unsigned.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_PtpControl
        {
            // get, set enable PTP
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsEnabled;
            // get, set
            unsafe public Cip_PtpMode m_eMode;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIPv6;
            // get, set
            unsafe public uint m_uiDomain;
            // get, set
            unsafe public int m_iLogSyncInterval;
            // get, set
            unsafe public int m_iLogAnnounceInterval;
            // get, set
            unsafe public int m_iLogDelayReqInterval;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsDelayReqEnabled;
            // get, set
            unsafe public int m_iPriority1;
            // get, set
            unsafe public int m_iPriority2;
            public readonly override string ToString()
            {
                return $"IsEnabled = {m_bIsEnabled}, " +
                       $"Mode = {m_eMode}, " +
                       $"IsIPv6 = {m_bIsIPv6}, " +
                       $"Domain = {m_uiDomain}, " +
                       $"LogSyncInterval = {m_iLogSyncInterval}, " +
                       $"LogAnnounceInterval = {m_iLogAnnounceInterval}, " +
                       $"LogDelayReqInterval = {m_iLogDelayReqInterval}, " +
                       $"IsDelayReqEnabled = {m_bIsDelayReqEnabled}, " +
                       $"Priority1 = {m_iPriority1}, " +
                       $"Priority2 = {m_iPriority2}";
            }
        }

        /// <summary>
        /// Settings for reaching a registry server: how it was selected, a DNS SRV name, a host
        /// string of up to 255 characters, a port, the API version, a secured flag, the key slot
        /// and the role flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_NmosServerApiConfig
        {
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsEnabled; // Enable / disable
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIPv6; // Is IPv6
            // get, set
            unsafe public Cip_RegistryServerSelectionType m_oSelectionType; // Result of the selection
            // get, set
            unsafe public String256 m_oName; // Name DNS SRV
            // get, set
            unsafe public String256 m_oHost; // hostname, FQDN or IP (ipv4 or ipv6)
            // get, set
            unsafe public ushort m_uiPort; // Port
            /// <summary>
            /// Two-byte filler after the 16-bit port. Pack = 1 inserts no padding, so this field
            /// alone keeps the following enum at the same offset as in the unmanaged layout;
            /// removing it moves every later field back by two bytes.
            /// </summary>
            unsafe public ushort m_uiReserved;
            // get, set
            unsafe public Cip_NmosAPIVersion m_eApiVersion; // API version
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsSecured; // Is secured
            // get, set
            unsafe public Cip_SelectCertificate m_eSelectPrivateKey; // Select private key
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsClientServerRole; // Use property role
            public readonly override string ToString()
            {
                return $"IsEnabled = {m_bIsEnabled}, " +
                       $"IsIPv6 = {m_bIsIPv6}, " +
                       $"SelectionType = {m_oSelectionType}, " +
                       $"Name = {m_oName}, " +
                       $"Host = {m_oHost}, " +
                       $"Port = {m_uiPort}, " +
                       $"ApiVersion = {m_eApiVersion}, " +
                       $"IsSecured = {m_bIsSecured}, " +
                       $"SelectPrivateKey = {m_eSelectPrivateKey}, " +
                       $"IsClientServerRole = {m_bIsClientServerRole}";
            }
        }

        /// <summary>
        /// Local registration settings followed by a full inline Cip_NmosServerApiConfig and the
        /// node and device labels, so the whole server config is copied along with this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_NmosRegisterServer
        {
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsEnabled; // Edit
            // get, set
            unsafe public uint m_uiInterface; // Interface 0-1
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIPv6; // Use ipv6
            // get, set
            unsafe public ushort m_uiPort; // Port
            /// <summary>
            /// The same two-byte filler after the port as in Cip_NmosServerApiConfig, with the same
            /// effect on the offsets that follow.
            /// </summary>
            unsafe public ushort m_uiReserved;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsSecured; // Secured
            // get, set
            unsafe public Cip_SelectCertificate m_eSelectPrivateKey; // Select private key
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsClientServerRole; // Use property role
            // get, set
            unsafe public Cip_NmosServerApiConfig m_oRegisterApiServer; // Test purpose
            // get, set
            unsafe public String64 m_oNodeLabel;
            // get, set
            unsafe public String128 m_oNodeDescription;
            // get, set
            unsafe public String64 m_oDeviceLabel;
            // get, set
            unsafe public String128 m_oDeviceDescription;
            public readonly override string ToString()
            {
                return $"IsEnabled = {m_bIsEnabled}, " +
                       $"Interface = {m_uiInterface}, " +
                       $"IsIPv6 = {m_bIsIPv6}, " +
                       $"Port = {m_uiPort}, " +
                       $"IsSecured = {m_bIsSecured}, " +
                       $"SelectPrivateKey = {m_eSelectPrivateKey}, " +
                       $"IsClientServerRole = {m_bIsClientServerRole}, " +
                       $"RegisterApiServer = {m_oRegisterApiServer}, " +
                       $"NodeLabel = {m_oNodeLabel}, " +
                       $"NodeDescription = {m_oNodeDescription}, " +
                       $"DeviceLabel = {m_oDeviceLabel}, " +
                       $"DeviceDescription = {m_oDeviceDescription}";
            }
        }

        /// <summary>
        /// A bare 1024-byte buffer whose layout size never varies; where it is used, a separate
        /// size field sits beside it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Edid
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIP_MAX_EDID_BUFFER_SIZE)] unsafe public byte[] m_auiEdidBuffer;
            public readonly override string ToString()
            {
                // Prints all 1024 bytes as dash-joined decimals; a null buffer prints as an empty
                // string.
                return string.Join("-", m_auiEdidBuffer?.ToArray() ?? Array.Empty<byte>()) ?? "";
            }
        }

        /// <summary>
        /// Input and output each get a connected BOOL, a size and a 1024-byte EDID buffer, 2064
        /// bytes in all. ToString prints every buffer byte inside brackets, comma-separated, not
        /// only the first size bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_CurrentHdmiState
        {
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsInputConnected;
            unsafe public uint m_uiCurrentInputEdidSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIP_MAX_EDID_BUFFER_SIZE)] unsafe public byte[] m_auiCurrentInputEdid;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsOutputConnected;
            unsafe public uint m_uiCurrentOuputEdidSize; // Edid::CIP_MAX_EDID_BUFFER_SIZE
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIP_MAX_EDID_BUFFER_SIZE)] unsafe public byte[] m_auiCurrentOutputEdid;
            public readonly override string ToString()
            {
                // The labels say IsEnabled although the fields hold the connected flags; the
                // values come from m_bIsInputConnected and m_bIsOutputConnected.
                return $"InputIsEnabled = {m_bIsInputConnected}, " +
                       $"InputSize = {m_uiCurrentInputEdidSize}, " +
                       $"InputEdid = [{string.Join(',', m_auiCurrentInputEdid?.ToArray() ?? Array.Empty<byte>())}], " +
                       $"OutputIsEnabled = {m_bIsOutputConnected}, " +
                       $"OutputSize = {m_uiCurrentOuputEdidSize}, " +
                       $"OutputEdid = [{string.Join(',', m_auiCurrentOutputEdid?.ToArray() ?? Array.Empty<byte>())}], ";
            }
        }

        /// <summary>
        /// EDID and sync settings for the input side. The override, size and version arrays each
        /// hold CIPAPI_MAX_CUSTOM_EDID entries, one, and are followed by the NMOS base and
        /// effective EDIDs, each with its own size field, then the no-signal, sync and audio source
        /// choices.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_VideoIn
        {
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsEdidOverrideEnabled;
            // get, set
            unsafe public Cip_SelectEdid m_eSelectEdid;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bEnableNvdRgbLimWA;
            // get, set
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_CUSTOM_EDID)] unsafe public Edid[] m_auiEdidOverrideBuffer;
            // get, set
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_CUSTOM_EDID)] unsafe public uint[] m_uiEdidOverrideBufferSize; // Edid::CIP_MAX_EDID_BUFFER_SIZE
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_CUSTOM_EDID)] unsafe public uint[] m_auiEdidVersion;
            unsafe public uint m_uiNmosBaseEdidVersion;
            unsafe public uint m_uiNmosBaseEdidSize; // Edid::CIP_MAX_EDID_BUFFER_SIZE
            /// <summary>
            /// An inline Edid, so this single field takes 1024 bytes despite the array-style name.
            /// </summary>
            unsafe public Edid m_auiNmosBaseEdid;
            unsafe public uint m_uiNmosEffectiveEdidSize; // Edid::CIP_MAX_EDID_BUFFER_SIZE
            unsafe public Edid m_auiNmosEffectiveEdid;
            // get, set
            unsafe public Cip_NoSignalOption m_eNoSignalOption;
            unsafe public Cip_SynchronizationType m_eSynchronizationType;
            // get
            unsafe public uint m_uiAudioSelectSource;
            /// <summary>
            /// The override buffers print through Edid.ToString and are separated by "\|/"; the
            /// uint arrays print comma-separated.
            /// </summary>
            public readonly override string ToString()
            {
                return $"IsEdidOverrideEnabled = {m_bIsEdidOverrideEnabled}, " +
                       $"SelectEdid = {m_eSelectEdid}, " +
                       $"EnableNvdRgbLimWA = {m_bEnableNvdRgbLimWA}, " +
                       $"EdidOverrideBuffer = {string.Join("\\|/", m_auiEdidOverrideBuffer?.ToArray() ?? Array.Empty<Edid>())}, " +
                       $"EdidOverrideBufferSize = {string.Join(",", m_uiEdidOverrideBufferSize?.ToArray() ?? Array.Empty<uint>())}, " +
                       $"EdidVersion = {string.Join(",", m_auiEdidVersion?.ToArray() ?? Array.Empty<uint>())}, " +
                       $"NmosBaseEdidVersion = {m_uiNmosBaseEdidVersion}, " +
                       $"NmosBaseEdidSize = {m_uiNmosBaseEdidSize}, " +
                       $"NmosBaseEdid = {m_auiNmosBaseEdid}, " +
                       $"NmosEffectiveEdidSize = {m_uiNmosEffectiveEdidSize}, " +
                       $"NmosEffectiveEdid = {m_auiNmosEffectiveEdid}, " +
                       $"NoSignalOption = {m_eNoSignalOption}, " +
                       $"SynchronizationType = {m_eSynchronizationType}, " +
                       $"AudioSelectSource = {m_uiAudioSelectSource}";
            }
        }

        /// <summary>
        /// Output-side settings: a resolution choice with explicit width, height, rate and scan, a
        /// pixel format choice with pixel, transfer and color space values, EDID override data laid
        /// out like Cip_VideoIn, a single NMOS EDID, no-signal and sync choices, and a 4-byte float
        /// sync offset.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_VideoOut
        {
            /// <summary>
            /// A const is not an instance field, so it adds nothing to the marshaled layout and
            /// moves no offset.
            /// </summary>
            public const uint m_uiMaxLenghtEntries = 64;
            // get, set
            unsafe public Cip_VideoOutSelectResolution m_eSelectResolution;
            // get, set
            unsafe public uint m_uiWidth;
            // get, set
            unsafe public uint m_uiHeight;
            // get, set
            unsafe public uint m_uiRefreshRateNum;
            // get, set
            unsafe public uint m_uiRefreshRateDen;
            // get, set
            unsafe public Cip_ResolutionScan m_eScan;
            // get, set
            unsafe public Cip_VideoOutSelectPixelFormat m_eSelectPixelFormat;
            // get, set
            unsafe public XwPixelFormat m_ePixelFormat;
            // get, set
            unsafe public XwColorTcs m_eColorTcs;
            // get, set
            unsafe public XwColorSpace m_eColorSpace;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsEdidOverrideEnabled;
            // get, set
            unsafe public Cip_SelectEdid m_eSelectEdid;
            // get, set
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_CUSTOM_EDID)] unsafe public Edid[] m_auiEdidOverrideBuffer;
            // get, set
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_CUSTOM_EDID)] unsafe public uint[] m_uiEdidOverrideBufferSize; // Edid::CIP_MAX_EDID_BUFFER_SIZE
            // get, set
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_CUSTOM_EDID)] unsafe public uint[] m_auiEdidVersion;
            // get
            unsafe public uint m_uiNmosEdidSize; // Edid::CIP_MAX_EDID_BUFFER_SIZE
            // get
            unsafe public Edid m_auiNmosEdid;
            // get, set
            unsafe public Cip_NoSignalOption m_eNoSignalOption;
            // get, set
            unsafe public Cip_SynchronizationType m_eSynchronizationType;
            // get 
            [MarshalAs(UnmanagedType.R4)] unsafe public float m_fSynchronizationOffset;
            /// <summary>
            /// The float offset prints with the current culture's default formatting.
            /// </summary>
            public readonly override string ToString()
            {
                return $"SelectResolution = {m_eSelectResolution}, " +
                       $"Width = {m_uiWidth}, " +
                       $"Height = {m_uiHeight}, " +
                       $"RefreshRateNum = {m_uiRefreshRateNum}, " +
                       $"RefreshRateDen = {m_uiRefreshRateDen}, " +
                       $"Scan = {m_eScan}, " +
                       $"SelectPixelFormat = {m_eSelectPixelFormat}, " +
                       $"PixelFormat = {m_ePixelFormat}, " +
                       $"ColorTcs = {m_eColorTcs}, " +
                       $"ColorSpace = {m_eColorSpace}, " +
                       $"IsEdidOverrideEnabled = {m_bIsEdidOverrideEnabled}, " +
                       $"SelectEdid = {m_eSelectEdid}, " +
                       $"EdidOverrideBuffer = {string.Join("\\|/", m_auiEdidOverrideBuffer?.ToArray() ?? Array.Empty<Edid>())}, " +
                       $"EdidOverrideBufferSize = {string.Join(",", m_uiEdidOverrideBufferSize?.ToArray() ?? Array.Empty<uint>())}, " +
                       $"EdidVersion = {string.Join(",", m_auiEdidVersion?.ToArray() ?? Array.Empty<uint>())}, " +
                       $"NmosEdidSize = {m_uiNmosEdidSize}, " +
                       $"NmosEdid = {m_auiNmosEdid}, " +
                       $"NoSignalOption = {m_eNoSignalOption}, " +
                       $"SynchronizationType = {m_eSynchronizationType}, " +
                       $"SynchronizationOffset = {m_fSynchronizationOffset}";
            }
        }

        /// <summary>
        /// Miscellaneous device controls. The last three uints carry no get or set annotation, and
        /// the layout ends after them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Other
        {
            // get
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bAreButtonsLocked;
            // get, set
            unsafe public Cip_SelectCertificate m_eSelectPrivateKey;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsClientServerRole;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsTestSignalEnabled;
            // get, set
            unsafe public Cip_TestSignalMode m_eTestSignalMode;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsWatchdogEnabled;
            // get, set
            unsafe public uint m_uiInternalControl;
            /// <summary>
            /// These last three fields take four bytes each and complete the fixed size of this
            /// struct.
            /// </summary>
            unsafe public uint m_uiTroubleshootingControl;
            unsafe public uint m_uiHubPosition;
            unsafe public uint m_uiReserved;
            public readonly override string ToString()
            {
                return $"AreButtonsLocked = {m_bAreButtonsLocked}, " +
                       $"SelectPrivateKey = {m_eSelectPrivateKey}, " +
                       $"IsClientServerRole = {m_bIsClientServerRole}, " +
                       $"IsTestSignalEnabled = {m_bIsTestSignalEnabled}, " +
                       $"TestSignalMode = {m_eTestSignalMode}, " +
                       $"IsWatchdogEnabled = {m_bIsWatchdogEnabled}, " +
                       $"InternalControl = {m_uiInternalControl}, " +
                       $"TroubleshootingControl = {m_uiTroubleshootingControl}" +
                       $"HubPosition = {m_uiHubPosition}" +
                       $"Reserved = {m_uiReserved}";
            }
        }

        /// <summary>
        /// Explicit layout that puts IPv4 and IPv6 addresses over the same first 16 bytes:
        /// m_oAddress4 covers bytes 0 to 3, the same bytes as addr_0 to addr_3, and addr_0 to
        /// addr_15 cover the full IPv6 form. The port sits at byte 16, giving 18 bytes in all.
        /// Writing through one view changes what the other reads.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        public struct Cip_StreamInterface
        {
            // get, set
            [FieldOffset(0)] public UInt32 m_oAddress4;
            [FieldOffset(0)] unsafe public byte addr_0;
            [FieldOffset(1)] unsafe public byte addr_1;
            [FieldOffset(2)] unsafe public byte addr_2;
            [FieldOffset(3)] unsafe public byte addr_3;
            [FieldOffset(4)] unsafe public byte addr_4;
            [FieldOffset(5)] unsafe public byte addr_5;
            [FieldOffset(6)] unsafe public byte addr_6;
            [FieldOffset(7)] unsafe public byte addr_7;
            [FieldOffset(8)] unsafe public byte addr_8;
            [FieldOffset(9)] unsafe public byte addr_9;
            [FieldOffset(10)] unsafe public byte addr_10;
            [FieldOffset(11)] unsafe public byte addr_11;
            [FieldOffset(12)] unsafe public byte addr_12;
            [FieldOffset(13)] unsafe public byte addr_13;
            [FieldOffset(14)] unsafe public byte addr_14;
            [FieldOffset(15)] unsafe public byte addr_15;
            // get, set
            [FieldOffset(16)] unsafe public ushort m_uiPort;
            public readonly string IpV4ToString()
            {
                return new IPAddress(m_oAddress4).ToString();
            }
            /// <summary>
            /// Copies all sixteen overlay bytes into a new array and formats them as IPv6, so fe 80
            /// followed by thirteen zero bytes and a final 01 gives "fe80::1".
            /// </summary>
            public readonly string IpV6ToString()
            {
                return new IPAddress(new byte[] { addr_0, addr_1, addr_2, addr_3, addr_4, addr_5, addr_6, addr_7, addr_8, addr_9, addr_10, addr_11, addr_12, addr_13, addr_14, addr_15 }).ToString();
            }
            /// <summary>
            /// Always prints both views, so an IPv4 endpoint also shows an IPv6 form built from its
            /// four address bytes plus whatever the other twelve hold.
            /// </summary>
            public readonly override string ToString()
            {
                return $"Address IPv4 = {IpV4ToString()}, " +
                       $"Address IPv6 = {IpV6ToString()}, " +
                       $"Port = {m_uiPort}";
            }
        }

        /// <summary>
        /// Common stream header that Cip_VideoStream, Cip_AudioStream and the four other stream
        /// structs embed as their first field, so each of them begins with this same block. It
        /// holds enables, labels, RTP parameters, four Cip_StreamInterface endpoints for main and
        /// redundant source and destination, HDCP addressing strings, IPMX settings and the privacy
        /// state.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_BaseStream
        {
            // get
            unsafe public Cip_StreamType m_eStreamType;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bMasterEnable;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bRtpEnable;
            // get
            unsafe public EnumInputState m_eStatus;
            // get,set
            unsafe public String64 m_oLabel;
            // get, set
            unsafe public String64 m_oDescription;
            // get, set
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)MAX_GROUP_HINTS)] unsafe public String64[] m_aoHints;
            // get, set
            unsafe public String128 m_oSdpUrl;
            // get, set
            unsafe public uint m_uiMediaCount;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIPv6Enabled;
            // get
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsRedundancyEnabled;
            // get, set
            unsafe public uint m_uiRtpSyncSourceId;
            // get, set
            unsafe public uint m_uiRtpTimeToLive;
            // get, set
            unsafe public uint m_uiRtpPayloadType;
            // get, set
            unsafe public Cip_StreamInterface m_oSrc;
            // get, set
            unsafe public Cip_StreamInterface m_oDst;
            // get, set
            unsafe public Cip_StreamInterface m_oRedundancySrc;
            // get, set
            unsafe public Cip_StreamInterface m_oRedundancyDst;
            // get set
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)MAX_IP_SIZE)] unsafe public string m_szHdcpIpAddress;
            // get, set
            unsafe public ushort m_uiHdcpPort;
            // get, set
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)MAX_IP_SIZE - 3)] unsafe public string m_szHdcpNodeId;
            // get, set
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)MAX_IP_SIZE - 25)] unsafe public string m_szHdcpPortId;
            // get, set
            unsafe public ushort m_uiHdcpId;
#pragma warning restore IDE1006
            /// <summary>
            /// From here on the fields carry no get or set annotation; they follow the 16-bit HDCP
            /// id with no padding.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIPMXEnabled;
            unsafe public uint m_uiLinkOffsetDelay;
            /// <summary>
            /// A 64-bit value, 8 bytes, following the 4-byte link offset delay.
            /// </summary>
            unsafe public UInt64 m_uiTsRefClockId;
            /// <summary>
            /// Sixteen bytes sized by PEP_PRIVACY_KEY_SIZE; ToString joins them as decimals with an
            /// empty separator, so {1, 2, 3} prints "123".
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_PRIVACY_KEY_SIZE)] unsafe public byte[] m_auiSenderReceiverId;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bEnableHdcp;            
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsHdcpAllowed;
            /// <summary>
            /// An inline PrivacyStreamInfo of 128 bytes, so each stream carries its own protocol,
            /// mode, key material and refresh ids.
            /// </summary>
            unsafe public PrivacyStreamInfo m_oPrivacyInfo;
#pragma warning restore IDE1006

            /// <summary>
            /// Hints fall back to an empty array when null; the endpoints print through
            /// Cip_StreamInterface.ToString, which shows both address views.
            /// </summary>
            public readonly override string ToString()
            {
                return $"StreamType = {m_eStreamType}, " +
                       $"MasterEnable = {m_bMasterEnable}, " +
                       $"RtpEnable = {m_bRtpEnable}, " +
                       $"Status = {m_eStatus}, " +
                       $"Label = {m_oLabel}, " +
                       $"Description = {m_oDescription}, " +
                       $"Hints = {string.Join(", ", m_aoHints ?? Array.Empty<String64>())}, " +
                       $"SdpUrl = {m_oSdpUrl}, " +
                       $"MediaCount = {m_uiMediaCount}, " +
                       $"IsIPv6Enabled = {m_bIsIPv6Enabled}, " +
                       $"IsRedundancyEnabled = {m_bIsRedundancyEnabled}, " +
                       $"RtpSyncSourceId = {m_uiRtpSyncSourceId}, " +
                       $"RtpTimeToLive = {m_uiRtpTimeToLive}, " +
                       $"RtpPayloadType = {m_uiRtpPayloadType}, " +
                       $"Src = {m_oSrc}, " +
                       $"Dst = {m_oDst}, " +
                       $"RedundancySrc = {m_oRedundancySrc}, " +
                       $"RedundancyDst = {m_oRedundancyDst}, " +
                       $"HdcpIpAddress = {m_szHdcpIpAddress}, " +
                       $"HdcpPort = {m_uiHdcpPort}, " +
                       $"HdcpNodeId = {m_szHdcpNodeId}, " +
                       $"HdcpPortId = {m_szHdcpPortId}, " +
                       $"HdcpId = {m_uiHdcpId}, " +
                       $"IsIPMXEnabled = {m_bIsIPMXEnabled}, " +
                       $"LinkOffsetDelay = {m_uiLinkOffsetDelay}, " +
                       $"TsRefClockId = {m_uiTsRefClockId}, " +
                       $"SenderReceiverId = {string.Join(string.Empty, m_auiSenderReceiverId?.ToArray() ?? Array.Empty<byte>())}, " +
                       $"EnableHdcp = {m_bEnableHdcp}, " +
                       $"IsHdcpAllowed = {m_bIsHdcpAllowed}, " +
                       $"PrivacyInfo = {m_oPrivacyInfo}";
            }
        }

        /// <summary>
        /// Video stream record: the common header, the input selection choices, the measured timing
        /// (width, height, rate, scan, a 64-bit pixel clock and totals), the pixel and color
        /// description, the codec, then bit rate settings and the gapped mode flag.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_VideoStream
        {
            public Cip_BaseStream m_oBaseStream;
            // get, set
            unsafe public Cip_VideoInSelectResolution m_eSelectResolution;
            // get, set
            unsafe public Cip_VideoInSelectPixelFormat m_eSelectPixelFormat;
            // get
            unsafe public uint m_uiWidth;
            // get
            unsafe public uint m_uiHeight;
            // get
            unsafe public uint m_uiRefreshRateNum;
            // get
            unsafe public uint m_uiRefreshRateDen;
            // get
            unsafe public Cip_ResolutionScan m_eScan;
            // get
            unsafe public UInt64 m_uiPixelClock;
            unsafe public uint m_uiHTotal;
            unsafe public uint m_uiVTotal;
            unsafe public XwPixelFormat m_ePixelFormat;
            unsafe public XwColorTcs m_eColorTcs;
            unsafe public XwColorSpace m_eColorSpace;
            unsafe public XwColorRange m_eColorRange;
            /// <summary>
            /// A [Flags] Cip_Codec value, so several codec bits can be set at once and ToString
            /// lists every set member.
            /// </summary>
            unsafe public Cip_Codec m_uiCodec;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsIntraCompression;
            // get, set
            [MarshalAs(UnmanagedType.R4)] unsafe public float m_fBitRateUHD;
            // get, set
            [MarshalAs(UnmanagedType.R4)] unsafe public float m_fBitRateHD;
            // get
            unsafe public uint m_uiBitrateKbits;
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bEnableGappedMode;
            /// <summary>
            /// The embedded header prints first, under the label StreamStatusBase, through
            /// Cip_BaseStream.ToString.
            /// </summary>
            public readonly override string ToString()
            {
                return $"StreamStatusBase = {m_oBaseStream}, " +
                       $"SelectResolution = {m_eSelectResolution}, " +
                       $"SelectPixelFormat = {m_eSelectPixelFormat}, " +
                       $"Width = {m_uiWidth}, " +
                       $"Height = {m_uiHeight}, " +
                       $"RefreshRateNum = {m_uiRefreshRateNum}, " +
                       $"RefreshRateDen = {m_uiRefreshRateDen}, " +
                       $"Scan = {m_eScan}, " +
                       $"PixelClock = {m_uiPixelClock}, " +
                       $"HTotal = {m_uiHTotal}, " +
                       $"VTotal = {m_uiVTotal}, " +
                       $"PixelFormat = {m_ePixelFormat}, " +
                       $"ColorTcs = {m_eColorTcs}, " +
                       $"ColorSpace = {m_eColorSpace}, " +
                       $"ColorRange = {m_eColorRange}, " +
                       $"Codec = {m_uiCodec}, " +
                       $"IsIntraCompression = {m_bIsIntraCompression}, " +
                       $"BitRateUHD = {m_fBitRateUHD}, " +
                       $"BitRateHD = {m_fBitRateHD}, " +
                       $"BitrateKbits = {m_uiBitrateKbits}, " +
                       $"EnableGappedMode = {m_bEnableGappedMode}";
            }
        }

        /// <summary>
        /// Audio stream record: the common header, the selected audio format, the measured bit
        /// depth, sample rate and channel count, a 4-byte float packet time and a measured sample
        /// rate.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_AudioStream
        {
            public Cip_BaseStream m_oBaseStream;
            // get, set
            unsafe public Cip_NmosAudioFormat m_eAudioFormat;
            // get
            unsafe public uint m_uiBitDepth;
            // get
            unsafe public uint m_uiSampleRate;
            // get
            unsafe public uint m_uiChannelNumber;
            // get
            [MarshalAs(UnmanagedType.R4)] unsafe public float m_fPacketTime;
            // get
            unsafe public uint m_uiMeasSmplRate;
            public readonly override string ToString()
            {
                return $"StreamStatusBase = {m_oBaseStream}, " +
                       $"AudioFormat = {m_eAudioFormat}, " +
                       $"BitDepth = {m_uiBitDepth}, " +
                       $"SampleRate = {m_uiSampleRate}, " +
                       $"ChannelNumber = {m_uiChannelNumber}, " +
                       $"PacketTime = {m_fPacketTime}, " +
                       $"MeasSmplRate = {m_uiMeasSmplRate}";
            }
        }

        /// <summary>
        /// Adds no fields to Cip_BaseStream; its layout is identical to the header alone, and the
        /// same holds for the analog audio, mic and USB stream structs below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_AncillaryStream
        {
            public Cip_BaseStream m_oBaseStream;
            public readonly override string ToString()
            {
                return $"StreamStatusBase = {m_oBaseStream}";
            }
        }

        /// <summary>
        /// Header-only wrapper, laid out exactly like Cip_BaseStream.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_AnalogAudioStream
        {
            public Cip_BaseStream m_oBaseStream;
            public readonly override string ToString()
            {
                return $"StreamStatusBase = {m_oBaseStream}";
            }
        }

        /// <summary>
        /// Header-only wrapper, laid out exactly like Cip_BaseStream.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_MicStream
        {
            public Cip_BaseStream m_oBaseStream;
            public readonly override string ToString()
            {
                return $"StreamStatusBase = {m_oBaseStream}";
            }
        }

        /// <summary>
        /// Header-only wrapper, laid out exactly like Cip_BaseStream.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_UsbStream
        {
            public Cip_BaseStream m_oBaseStream;
            public readonly override string ToString()
            {
                return $"StreamStatusBase = {m_oBaseStream}";
            }
        }

        /// <summary>
        /// The right channel comes first, then the left, then a mute BOOL; ToString keeps that
        /// order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Volume
        {
            unsafe public uint m_uiVolRight;
            unsafe public uint m_uiVolLeft;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsMuteEnabled;
            public readonly override string ToString()
            {
                return $"Vol Right = {m_uiVolRight}, " +
                       $"Vol Left = {m_uiVolLeft}, " +
                       $"Mute Enabled = {m_bIsMuteEnabled}";
            }
        }

        /// <summary>
        /// A single 4-byte BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Passthrough
        {
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bEnablePassthrough;
            public readonly override string ToString()
            {
                return $"Enable = {m_bEnablePassthrough}";
            }
        }

        /// <summary>
        /// A single 4-byte BOOL.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_LocateDevice
        {
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bLocateDeviceRequested;
            public readonly override string ToString()
            {
                return $"EnableLocateDevice = {m_bLocateDeviceRequested}";
            }
        }

        /// <summary>
        /// An overlay rectangle given by X and Y position, width and height, plus a surface index
        /// and an opacity; embedded in Cip_Status as m_oOverlay.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Overlay
        {
            // get, set
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bEnable;
            // get, set
            unsafe public uint m_uiPositionX;
            // get, set
            unsafe public uint m_uiPositionY;
            // get, set
            unsafe public uint m_uiWidth;
            // get, set
            unsafe public uint m_uiHeight;
            // get, set
            unsafe public uint m_uiSrfIndex;
            // get, set
            unsafe public Cip_OverlayOpacity m_eOpacity;
            public readonly override string ToString()
            {
                return $"Enable = {m_bEnable}, " +
                       $"Position X = {m_uiPositionX}, " +
                       $"Position Y = {m_uiPositionY}, " +
                       $"Width = {m_uiWidth}, " +
                       $"Height = {m_uiHeight}, " +
                       $"SrfIndex = {m_uiSrfIndex}, " +
                       $"Opacity = {m_eOpacity}";
            }
        }

        /// <summary>
        /// [Flags] bit set with one bit per media type, so values combine with |: ProtectVideo |
        /// ProtectUSB is 0x05 and prints "ProtectVideo, ProtectUSB". Zero has no named member, so a
        /// value with no bits set prints as "0".
        /// </summary>
        [Flags]
        public enum ProtectionFlags : uint
        {
            ProtectVideo = 0x01,
            ProtectAudio = 0x02,
            ProtectUSB = 0x04,
            ProtectAnc = 0x08
        }

        /// <summary>
        /// Ordinal media index 0 to 3 with Count, 4, as a sentinel; Count equals PEP_MAX_PSK, the
        /// length of both Cip_Privacy arrays.
        /// </summary>
        public enum PrivacyMediaType : uint
        {
            VIDEO = 0,
            AUDIO,
            ANC,
            USB,
            Count
        }

        /// <summary>
        /// Protection bits, then four 64-byte PSK_Info records and four 64-bit key ids, 292 bytes
        /// in all.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_Privacy
        {
            public ProtectionFlags m_oPrivacyControl;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_MAX_PSK)] unsafe public PSK_Info[] m_aoPSK;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_MAX_PSK)] unsafe public UInt64[] m_aui64KeyId;
            /// <summary>
            /// Key ids print as unpadded uppercase hex, so 26 prints "0x1A"; PSK entries print
            /// through PSK_Info.ToString.
            /// </summary>
            public readonly override string ToString()
            {
                return $"PrivacyControl = {m_oPrivacyControl}, " +
                       $"PSK = {string.Join(" | ", m_aoPSK ?? Array.Empty<PSK_Info>())}, " +
                       $"KeyId = {string.Join(" | ", m_aui64KeyId.Select(k => $"0x{k:X}"))}";
            }
        }

        /// <summary>
        /// Four 4-byte fields, 16 bytes: a stream index, an expected jitter, a capture level and a
        /// BOOL trigger.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_TelemetryControl
        {
            // get, set
            unsafe public uint m_uiDiagStreamIndex; // Index of the stream to monitor
            // get, set
            unsafe public uint m_uiDiagExpectedJitter; // Maximum jitter expected
            // get, set
            unsafe public Cip_CaptureRejectPackets m_eCaptureRejectedPackets; // enable capture of rejected packets
            // get, set 
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bPushIGMPReports; // Signal to trigger IGMP reports on demand.
            public readonly override string ToString()
            {
                return $"DiagStreamIndex = {m_uiDiagStreamIndex}, " +
                       $"DiagExpectedJitter = {m_uiDiagExpectedJitter}, " +
                       $"CaptureRejectedPackets = {m_eCaptureRejectedPackets}, " +
                       $"PushIGMPReports = {m_bPushIGMPReports}";
            }
        }

        /// <summary>
        /// Read-only diagnostic counters and timings. The IGMP query counter array has two entries,
        /// and the bit rate fields that follow likewise cover interfaces 0 and 1 only.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_TelemetryInfo
        {
            // get
            unsafe public uint m_uiStreamIndex;
            // get
            unsafe public uint m_uiMissingPacketMain;
            // get
            unsafe public uint m_uiMissingPacketSec;
            // get
            unsafe public uint m_uiFecCorErr;
            // get
            unsafe public uint m_uiReplay;
            // get
            unsafe public uint m_uiSkip;
            // get
            unsafe public uint m_uiFrameErr;
            // get
            unsafe public uint m_uiFirstPacketToNextFrame;
            // get
            unsafe public uint m_uiFirstPacketToLastPacket;
            // get
            unsafe public uint m_uiFirstPacketVsRedundancy;
            // get
            unsafe public uint m_uiFirstPacketWdmaVsVout;
            // get
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bFirstPacketOnPrimary;
            // get
            unsafe public uint m_uiJitterValue;
            // get
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bPktDetectedMac;
            // get
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bPktDetectedUdp;
            // get
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bPktDetectedPType;
            // get
            /* Number of IGMP Queries received */
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)CIPAPI_MAX_NETWORK_INTERFACES - 1)] unsafe public uint[] m_auiIgmpQueryCounter;
            // get
            unsafe public uint m_uiBitrateInInterface0;
            // get
            unsafe public uint m_uiBitrateInInterface1;
            // get
            unsafe public uint m_uiBitrateOutInterface0;
            // get
            unsafe public uint m_uiBitrateOutInterface1;
            /// <summary>
            /// The IGMP counters print comma-separated; the other fields print as plain numbers or
            /// booleans.
            /// </summary>
            public readonly override string ToString()
            {
                return $"Index = {m_uiStreamIndex}, " +
                       $"MissingPacketMain = {m_uiMissingPacketMain}, " +
                       $"MissingPacketSec = {m_uiMissingPacketSec}, " +
                       $"FecCorErr = {m_uiFecCorErr}, " +
                       $"Replay = {m_uiReplay}, " +
                       $"Skip = {m_uiSkip}, " +
                       $"FrameErr = {m_uiFrameErr}, " +
                       $"FirstPacketToNextFrame = {m_uiFirstPacketToNextFrame}, " +
                       $"FirstPacketToLastPacket = {m_uiFirstPacketToLastPacket}, " +
                       $"FirstPacketVsRedundancy = {m_uiFirstPacketVsRedundancy}, " +
                       $"FirstPacketWdmaVsVout = {m_uiFirstPacketWdmaVsVout}, " +
                       $"FirstPacketOnPrimary = {m_bFirstPacketOnPrimary}, " +
                       $"JitterValue = {m_uiJitterValue}, " +
                       $"PktDetectedMac = {m_bPktDetectedMac}, " +
                       $"PktDetectedUdp = {m_bPktDetectedUdp}, " +
                       $"PktDetectedPType = {m_bPktDetectedPType}, " +
                       $"IgmpQueryCounter = {string.Join(", ", m_auiIgmpQueryCounter)}, " +
                       $"BitrateInInterface0 = {m_uiBitrateInInterface0}, " +
                       $"BitrateInInterface1 = {m_uiBitrateInInterface1}, " +
                       $"BitrateOutInterface0 = {m_uiBitrateOutInterface0}, " +
                       $"BitrateOutInterface1 = {m_uiBitrateOutInterface1}, ";
            }
        }

        /// <summary>
        /// The latest message for one service: a 64-bit timestamp, the service and message enums,
        /// two numeric parameters and two 256-character string parameters. ToString reads szValue
        /// directly from the String256 fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_ServiceStatus
        {
            unsafe public ulong m_uiTimestamp;
            unsafe public Cip_ServiceStatusType m_eService;
            unsafe public Cip_ServiceStatusMessage m_eMessage;
            unsafe public uint m_uiParam0;
            unsafe public uint m_uiParam1;
            unsafe public String256 m_pszStrParam;
            unsafe public String256 m_pszDstMessage;
            public readonly override string ToString()
            {
                return $"Timestamp = {m_uiTimestamp}, " +
                       $"Service = {m_eService}, " +
                       $"Message = {m_eMessage}, " +
                       $"Param0 = {m_uiParam0}, " +
                       $"Param1 = {m_uiParam1}, " +
                       $"StrParam = {m_pszStrParam.szValue}, " +
                       $"DstMessage = {m_pszDstMessage.szValue}, ";
            }
        }

        /// <summary>
        /// Registration state, a reserved uint, an inline registry server config, and one
        /// Cip_ServiceStatus per service type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_DeviceStatus
        {
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bIsNmosResourcesRegistered;
            unsafe public uint m_uiReserved;
            unsafe public Cip_NmosServerApiConfig m_oRegisterApiServer;
            /// <summary>
            /// The length is USERLOG_SRV_LAST, 11, the count of service values 0x00 to 0x0A, so a
            /// service appended before that sentinel grows this array with it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)Cip_ServiceStatusType.USERLOG_SRV_LAST)] unsafe public Cip_ServiceStatus[] m_aoServicesStatus;
#pragma warning restore IDE1006
            public readonly override string ToString()
            {
                return $"IsNmosResourcesRegistered = {m_bIsNmosResourcesRegistered}, " +
                       $"Reserved = {m_uiReserved}, " +
                       $"RegisterApiServer = {m_oRegisterApiServer}, " +
                       $"ServiceStatus = {string.Join(", ", m_aoServicesStatus)}, ";
            }
        }

        /// <summary>
        /// Groups telemetry control, telemetry info, miscellaneous settings and device status
        /// inline. It is the one struct here with no ToString override, so printing it shows only
        /// the type name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Cip_DiagnosticsConfig
        {
            public Cip_TelemetryControl m_oTelemetryControl;
            public Cip_TelemetryInfo m_osInfo;
            public Cip_Other m_oOther;
            public Cip_DeviceStatus m_oDeviceStatus;
        }

        /// <summary>
        /// Six MAC bytes, padded to eight by two reserved bytes. ToString uses PhysicalAddress,
        /// which prints uppercase hex with no separators, so 00-1A-2B-3C-4D-5E prints
        /// "001A2B3C4D5E".
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct HmMacAddr
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] unsafe public byte[] auiMac; // CIPAPI_MAC_ADDRESS_SIZE
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)] unsafe public byte[] auiReserved;
            public readonly override string ToString()
            {
                return $"auiMac = {new System.Net.NetworkInformation.PhysicalAddress(auiMac)}, " +
                       $"auiReserved = {string.Join("-", auiReserved)}";
            }
        }

        /// <summary>
        /// Fixed ANSI character buffers of 16, 32, 64, 128 and 256 bytes, wrapped as structs so
        /// they can be nested inline and used as ByValArray elements, as in the String64 search
        /// domain arrays. ToString returns szValue as is, which is null for a default-constructed
        /// instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct String16
        {
            /// <summary>
            /// The last byte always holds the terminating null, so at most SizeConst - 1 characters
            /// fit and a longer string is cut when marshaled out.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            unsafe public string szValue;
            public readonly override string ToString() => szValue;
        }

        /// <summary>
        /// Same pattern with a 32-byte buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct String32
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            unsafe public string szValue;
            public readonly override string ToString() => szValue;
        }

        /// <summary>
        /// Same pattern with a 64-byte buffer; the most widely used of the five.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct String64
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            unsafe public string szValue;
            public readonly override string ToString() => szValue;
        }

        /// <summary>
        /// Same pattern with a 128-byte buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct String128
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            unsafe public string szValue;
            public readonly override string ToString() => szValue;
        }

        /// <summary>
        /// Same pattern with a 256-byte buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct String256
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            unsafe public string szValue;
            public readonly override string ToString() => szValue;
        }

        /// <summary>
        /// Explicit layout with a single 16-byte inline array at offset 0. ToString builds an
        /// IPAddress from those bytes, giving IPv6 text such as "2001:db8::1"; it needs addr to be
        /// set, as it is after unmarshaling, because a default instance holds null.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1)]
        public struct MAddrIP6
        {
            [FieldOffset(0)]
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            unsafe public byte[] addr;
            public readonly override string ToString() => new IPAddress(addr).ToString();
        }

        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct MAddrIP4
        {
            unsafe public uint addr;
            public readonly bool IsZero() => addr == 0;
            public readonly override string ToString() => new IPAddress(addr).ToString();
        }

        /// <summary>
        /// Address, mask, gateway and DNS server take 16 bytes, four String64 search domains take
        /// 256 and four BOOL flags take 16, so the struct is 288 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IPv4Settings
        {
            unsafe public MAddrIP4 m_oAddress;
            unsafe public MAddrIP4 m_oSubnetMask;
            unsafe public MAddrIP4 m_oGateway;
            unsafe public MAddrIP4 m_oDnsAddress;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)MAX_SEARCH_DOMAIN)]
            unsafe public String64[] m_aoSearchDomain; // String64_t[MAX_SEARCH_DOMAIN]

            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bStatic;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bMDNS;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bLLMNR;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bDHCPFound;
            public readonly override string ToString()
            {
                return $"Address = {m_oAddress}, " +
                       $"SubnetMask = {m_oSubnetMask}, " +
                       $"Gateway = {m_oGateway}, " +
                       $"DnsAddress = {m_oDnsAddress}, " +
                       $"SearchDomain = {m_aoSearchDomain}, " +
                       $"Static = {m_bStatic}, " +
                       $"MDNS = {m_bMDNS}, " +
                       $"LLMNR = {m_bLLMNR}, " +
                       $"DHCP Found = {m_bDHCPFound}";
            }
        }

        /// <summary>
        /// Like IPv4Settings but with 16-byte addresses and a prefix length in place of a mask: 48
        /// + 4 + 256 + 16 = 324 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct IPv6Settings
        {
            unsafe public MAddrIP6 m_oAddress;
            unsafe public MAddrIP6 m_oGateway;
            unsafe public MAddrIP6 m_oDnsAddress;
            /// <summary>
            /// A prefix length in bits, such as 64 for a /64 network.
            /// </summary>
            unsafe public uint m_uiPrefixLen;
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)MAX_SEARCH_DOMAIN)]
            unsafe public String64[] m_aoSearchDomain; // String64_t[MAX_SEARCH_DOMAIN]

            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bStatic;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bMDNS;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bLLMNR;
            [MarshalAs(UnmanagedType.Bool)] unsafe public bool m_bDHCPFound;
            public readonly override string ToString()
            {
                return $"Address = {m_oAddress}, " +
                       $"Gateway = {m_oGateway}, " +
                       $"DnsAddress = {m_oDnsAddress}, " +
                       $"PrefixLen = {m_uiPrefixLen}, " +
                       $"SearchDomain = {m_aoSearchDomain}, " +
                       $"Static = {m_bStatic}, " +
                       $"MDNS = {m_bMDNS}, " +
                       $"LLMNR = {m_bLLMNR}, " +
                       $"DHCP Found = {m_bDHCPFound}";
            }
        }

        /// <summary>
        /// A 64-byte key slot: length, version, 64-bit id, a 32-byte key buffer and a 16-byte
        /// session key. ToString shows only the length and version, each in decimal and hex, for
        /// example a length of 32 as "32 (0x20)", plus the id in hex; the two key buffers are not
        /// printed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PSK_Info
        {
            public uint uiLength;
            public uint uiKeyVersion;
            public UInt64 ui64KeyId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)] unsafe public byte[] aPSK;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)] unsafe public byte[] au8PrivacySessionKey;
            public readonly override string ToString()
            {
                return $"uiLength = {uiLength} (0x{uiLength:X}), " +
                       $"Key Version = {uiKeyVersion} (0x{uiKeyVersion:X}), " +
                        $"Key Id = 0x{ui64KeyId:X}";
            }
        }

        /// <summary>
        /// Privacy state for one stream, embedded in Cip_BaseStream: two 32-character strings, a
        /// key generator, a version, an id, a 16-byte m_oKs, an 8-byte m_oRiv, two 16-bit refresh
        /// ids, an active BOOL and a trailing uint, 128 bytes with Pack = 1.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PrivacyStreamInfo
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)PEP_MAX_MODE_STRING_SIZE)]
            public string m_szProtocol;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = (int)PEP_MAX_MODE_STRING_SIZE)]
            public string m_szMode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_KEY_GENERATOR_SIZE)]
            unsafe public byte[] m_oKeyGenerator;
            public uint m_uiKeyVersion;
            public UInt64 m_ui64KeyId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_KEY_GENERATOR_SIZE)]
            unsafe public byte[] m_oKs;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = (int)PEP_IV_SIZE)]
            unsafe public byte[] m_oRiv;
            public UInt16  m_uiPepFullRefreshId;
            public UInt16  m_uiPepShortRefreshId;
            [MarshalAs(UnmanagedType.Bool)]
            public bool m_bActive;
            public uint Unused;
            /// <summary>
            /// The key generator and IV print as one continuous run of uppercase hex after "0x", so
            /// bytes 0A and 0B give "0x0A0B"; the key id is padded to 16 hex digits, and m_oKs is
            /// not printed.
            /// </summary>
            public readonly override string ToString()
            {
                return $"Active = {m_bActive}, " +
                       $"Protocol = {m_szProtocol}, " +
                       $"Mode = {m_szMode}, " +
                       $"Key Version = {m_uiKeyVersion}, " +
                       $"Key Generator = 0x{string.Join(string.Empty, (m_oKeyGenerator ?? Array.Empty<byte>()).Select(k => $"{k:X2}"))}, " +
                       $"Init vector = 0x{string.Join(string.Empty, (m_oRiv ?? Array.Empty<byte>()).Select(k => $"{k:X2}"))}, " +
                       $"Key Id = 0x{m_ui64KeyId:X16}, " +
                       $"PEP Full refresh id = {m_uiPepFullRefreshId}, " +
                       $"PEP Short refresh id = {m_uiPepShortRefreshId}";
            }
        }

        #region sdk_wrap_header

        /// <summary>
        /// Signed so that negative polarity can be -1; zero means undefined.
        /// </summary>
        public enum XwPolarity : int
        {
            Undefined = 0, /**< Undefined polarity */
            Pos = +1, /**< Positive polarity */
            Neg = -1, /**< Negative polarity */
        }

        public enum XwAudioDataType : uint
        {
            PCM = 0,
            NPCM
        }

        /// <summary>
        /// Each value equals its bit count, 8, 10 or 12, so a cast to uint yields the depth
        /// directly; 0 is undefined. The names begin with an underscore because a C# identifier
        /// cannot start with a digit.
        /// </summary>
        public enum XwBitDepth : uint
        {
            Undefined = 0,
            _8 = 8,
            _10 = 10,
            _12 = 12
        }

        /// <summary>
        /// Each value is the subsampling digits read as one decimal number, so _422 is 422; the
        /// values are labels and cannot be used as ratios in arithmetic.
        /// </summary>
        public enum XwChromaSub : uint
        {
            Undefined = 0,
            _444 = 444,
            _422 = 422,
            _420 = 420
        }

        /// <summary>
        /// Used by Cip_VideoStream.m_eColorRange and XwColorFmt.eRange; Full is 1 and Limited is 2.
        /// </summary>
        public enum XwColorRange : uint
        {
            Undefined = 0,
            Full,
            Limited
        }

        /// <summary>
        /// Used by Cip_VideoOut, Cip_VideoStream and XwColorFmt; the RGB members take 1 to 3, the
        /// YUV members 4 to 6, and the wide-gamut members follow at 7 to 9.
        /// </summary>
        public enum XwColorSpace : uint
        {
            Undefined = 0,
            RGB_601, /**< Consumer standard definition (SDTV) */
            RGB_709, /**< Consumer high definition (HDTV) & PC */
            RGB_2020, /**< Ultra high definition (UHD) */
            YUV_601, /**< Consumer standard definition (SDTV) */
            YUV_709, /**< Consumer high definition (HDTV) */
            YUV_2020, /**< Ultra high definition (UHD) */
            DCIP3, /**< DCI-P3 RGB or XYZ */
            SGAMUT3, /**< S-Gamut3 */
            SGAMUT3_CINE, /**< S-Gamut3.Cine */
        }

        /// <summary>
        /// Transfer characteristic, shared by Cip_VideoOut, Cip_VideoStream and XwColorFmt; SDR is
        /// 1.
        /// </summary>
        public enum XwColorTcs : uint
        {
            Undefined = 0,
            SDR,
            PQ,
            HLG
        }

        /// <summary>
        /// A connector enum with its own numbering, different from Cip_ConnectorType.
        /// </summary>
        public enum XwConnectorType : uint
        {
            Unknown = 0,
            DisplayPort, /**< DisplayPort */
            HDMI, /**< HDMI */
            SDI, /**< Serial Digital Interface */
        }

        /// <summary>
        /// Model, depth and subsampling folded into values 0 to 12 in groups of three: YUV 4:2:0 is
        /// 1 to 3, YUV 4:2:2 is 4 to 6, YUV 4:4:4 is 7 to 9 and RGB 4:4:4 is 10 to 12, each group
        /// in 8, 10, 12-bit order.
        /// </summary>
        public enum XwPixelFormat : uint
        {
            Undefined = 0,
            YUV_8_420,
            YUV_10_420,
            YUV_12_420,
            YUV_8_422,
            YUV_10_422,
            YUV_12_422,
            YUV_8_444,
            YUV_10_444,
            YUV_12_444,
            RGB_8_444,
            RGB_10_444,
            RGB_12_444,
        }

        /// <summary>
        /// The sign groups the results: 0 is Ok, the positives are NotOptimal (1) and Retry (6),
        /// and the negatives run from Fail (-1) to Cancel (-5).
        /// </summary>
        public enum XwStatus : int
        {
            NotOptimal = +1,
            Ok = +0,
            Fail = -1,
            UnSupported = -2,
            InvalidParam = -3,
            Busy = -4,
            Cancel = -5,
            Retry = +6, /**< Hardware transition in progress, retry later */
        }

        /// <summary>
        /// 24 bytes: a data type enum and five uints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct XwAudioFmt
        {
            public XwAudioDataType eDataType; // PCM or NPCM
            public uint uiSampleRate;
            public uint uiSampleSize; // Size in bits
            public uint uiNbChannel; // Number of channels
            public uint uiMeasSmplRate;
            public uint uiTrackingClock;
            public readonly override string ToString()
            {
                return $"DataType = {eDataType}, " +
                       $"SampleRate = {uiSampleRate}, " +
                       $"SampleSize = {uiSampleSize}, " +
                       $"NbChannel = {uiNbChannel}, " +
                       $"MeasSmplRate = {uiMeasSmplRate}, " +
                       $"TrackingClock = {uiTrackingClock}";
            }
        }

        /// <summary>
        /// Full raster timing. A line spans the active width plus the front porch, sync and back
        /// porch, so 1920 + 88 + 44 + 148 = 2200 pixels, and the vertical fields add up lines per
        /// frame the same way. The two polarity fields are signed XwPolarity values.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct XwVideoTiming
        {
            public uint uiHActive; /**< Horizontal active in pixels */
            public uint uiVActive; /**< Vertical active in pixels */
            public uint uiPixelClock_kHz; /**< Pixel clock in kHz */
            public uint uiHFPorch; /**< Horizontal front porch in pixels */
            public uint uiHSync; /**< Horizontal sync in pixels */
            public uint uiHBPorch; /**< Horizontal back porch in pixels */
            public uint uiVFPorch; /**< Vertical front porch in lines */
            public uint uiVSync; /**< Vertical sync in lines */
            public uint uiVBPorch; /**< Vertical back porch in lines */
            [MarshalAs(UnmanagedType.Bool)] public bool bIsInterlaced;
            [MarshalAs(UnmanagedType.Bool)] public bool bBottomFieldFirst;
            public XwPolarity eHSyncPolarity;
            public XwPolarity eVSyncPolarity;
            public readonly override string ToString()
            {
                return $"HActive = {uiHActive}, " +
                       $"VActive = {uiVActive}, " +
                       $"PixelClock_kHz = {uiPixelClock_kHz}, " +
                       $"HFPorch = {uiHFPorch}, " +
                       $"HSync = {uiHSync}, " +
                       $"HBPorch = {uiHBPorch}, " +
                       $"VFPorch = {uiVFPorch}, " +
                       $"VSync = {uiVSync}, " +
                       $"VBPorch = {uiVBPorch}, " +
                       $"IsInterlaced = {bIsInterlaced}, " +
                       $"BottomFieldFirst = {bBottomFieldFirst}, " +
                       $"HSyncPolarity = {eHSyncPolarity}, " +
                       $"VSyncPolarity = {eVSyncPolarity}";
            }
        }

        /// <summary>
        /// Five 4-byte enums, 20 bytes; embedded in Cip_VideoDesc.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct XwColorFmt
        {
            public XwColorSpace eSpace;
            public XwColorRange eRange;
            public XwChromaSub eChromaSub;
            public XwBitDepth eBitDepth;
            public XwColorTcs eTcs;
            public readonly override string ToString()
            {
                return $"Space = {eSpace}, " +
                       $"Range = {eRange}, " +
                       $"ChromaSub = {eChromaSub}, " +
                       $"BitDepth = {eBitDepth}, " +
                       $"Tcs = {eTcs}";
            }
        }

        /// <summary>
        /// A rational rate, such as 30000 over 1001 for about 29.97; ToString prints the raw
        /// numerator and denominator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct XwFrameRate
        {
            public uint uiNum; /**< Numerator */
            public uint uiDen; /**< Denominator */
            public readonly override string ToString()
            {
                return $"Num = {uiNum}, " +
                       $"Den = {uiDen}";
            }
        }

        /// <summary>
        /// Width, height, an inline XwFrameRate and an interlaced BOOL, 20 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct XwStreamMode
        {
            // Timing part
            public uint uiWidth; /**< Frame width in pixels */
            public uint uiHeight; /**< Frame height in pixels */
            public XwFrameRate oFrameRate; /**< Transmit frame rate */
            [MarshalAs(UnmanagedType.Bool)] public bool bIsInterlaced; /**< Frame data is interlaced */
            public readonly override string ToString()
            {
                return $"Width = {uiWidth}, " +
                       $"Height = {uiHeight}, " +
                       $"FrameRate = {oFrameRate}, " +
                       $"IsInterlaced = {bIsInterlaced}";
            }
        }

        /// <summary>
        /// Used by Cip_BaseStream.m_eStatus; 0 means no signal, and the waiting and present states
        /// follow at 1 and 2.
        /// </summary>
        public enum EnumInputState : uint
        {
            INPUT_STATE_NO_SIGNAL = 0,
            INPUT_STATE_AWAITING_SIGNAL,
            INPUT_STATE_SIGNAL_PRESENT
        }

        /// <summary>
        /// [Flags] codec set with one bit per codec. UNKNOWN, 0, means no bit is set, and 0x03
        /// prints as "HM_VIDEOCODEC_RAW, HM_VIDEOCODEC_JPEGXS".
        /// </summary>
        [Flags]
        public enum Cip_Codec : uint
        {
            HM_VIDEOCODEC_UNKNOWN = 0x00,
            HM_VIDEOCODEC_RAW = 0x01,
            HM_VIDEOCODEC_JPEGXS = 0x02,
            HM_VIDEOCODEC_COLIBRI = 0x04
        }
        #endregion
    }
}
