/*
 * Stand-in for the R5 board's control library (libcipapi.so): the data layouts.
 * Written from the managed declarations in 004_ConvertIP/src/NativeMethods/NativeMethods.cs
 * (StructLayout Sequential, Pack = 1; a marshalled bool is a 4-byte BOOL, ByValTStr a char
 * array, ByValArray a fixed array). Sizes are checked against Marshal.SizeOf.
 */
#ifndef CIPAPI_H
#define CIPAPI_H

#include <stdint.h>

#define CIPAPI_MAX_NETWORK_INTERFACES 3
#define CIPAPI_MAX_VIDEO 4
#define CIPAPI_MAX_AUDIO 4
#define CIPAPI_STATUS_SLOTS 16
#define CIP_MAX_EDID_BUFFER_SIZE 1024
#define MAX_SEARCH_DOMAIN 4
#define MAX_IP_SIZE 40
#define PEP_KEY_GENERATOR_SIZE 16
#define PEP_PRIVACY_KEY_SIZE 16
#define PEP_MAX_MODE_STRING_SIZE 32
#define PEP_IV_SIZE 8
#define PEP_MAX_PSK 4
#define USERLOG_SRV_LAST 11

typedef uint32_t Cip_RetCode; /* 0 = CipRet_Ok, 1 = CipRet_Fail */
#define CipRet_Ok 0u
#define CipRet_Fail 1u

typedef int32_t BOOL32;

#pragma pack(push, 1)

typedef struct { char szValue[64]; } String64;
typedef struct { char szValue[128]; } String128;
typedef struct { char szValue[256]; } String256;

typedef struct { uint16_t m_uiBuild; uint8_t m_uiMinor; uint8_t m_uiMajor; } Cip_Version;

typedef struct { uint32_t eSpace, eRange, eChromaSub, eBitDepth, eTcs; } XwColorFmt;
typedef struct { uint32_t eDataType, uiSampleRate, uiSampleSize, uiNbChannel, uiMeasSmplRate, uiTrackingClock; } XwAudioFmt;

typedef struct { uint32_t m_uiWidth, m_uiHeight; XwColorFmt m_oColorFmt; } Cip_VideoDesc;
typedef struct { uint32_t m_uiRefreshRateNum, m_uiRefreshRateDen, m_eScan; } Cip_FrameRateDesc;
typedef struct { XwAudioFmt m_oAudioFormat; } Cip_AudioDesc;

typedef struct {
    Cip_VideoDesc m_oResolutionDesc;
    Cip_FrameRateDesc m_oFrameRateDesc;
    BOOL32 m_bIsCompressed;
    uint32_t m_uiConnectionCount;
} Cip_VideoStatus;

typedef struct { Cip_AudioDesc m_oAudioDesc; uint32_t m_uiConnectionCount; } Cip_AudioStatus;

typedef struct { uint32_t m_eState, m_uiBitrateKbits, m_uibppX100; BOOL32 m_bIsMaxBpp; } Cip_StreamStatus;

typedef struct { uint8_t auiMac[6]; uint8_t auiReserved[2]; } HmMacAddr;

typedef struct {
    uint32_t m_oAddress, m_oSubnetMask, m_oGateway, m_oDnsAddress;
    String64 m_aoSearchDomain[MAX_SEARCH_DOMAIN];
    BOOL32 m_bStatic, m_bMDNS, m_bLLMNR, m_bDHCPFound;
} IPv4Settings;

typedef struct {
    uint8_t m_oAddress[16], m_oGateway[16], m_oDnsAddress[16];
    uint32_t m_uiPrefixLen;
    String64 m_aoSearchDomain[MAX_SEARCH_DOMAIN];
    BOOL32 m_bStatic, m_bMDNS, m_bLLMNR, m_bDHCPFound;
} IPv6Settings;

typedef struct {
    HmMacAddr m_oMacAddress;
    uint32_t m_eNetworkPortState;
    IPv4Settings m_oIPv4Settings;
    IPv6Settings m_oIPv6Settings;
    int32_t m_iTemp;
    uint32_t m_oSfpHardwareDetectedSpeed;
} Cip_NetworkInfo;

typedef struct {
    String64 m_oHostname;
    BOOL32 m_bIsGolden, m_bIsSafeMode, m_bIsRX, m_bIsMultiviewLicenseInstalled, m_bIsJpegxsLicenseInstalled,
        m_bIsMultiviewSupported, m_bIsHdcpSupported, m_bIsUncompressedSupported, m_bIsCompressionSupported,
        m_bIsJpegxsSupported, m_bIsRedundancySupported, m_bIsIPv6Supported, m_bIsMultiviewAvailable,
        m_bIsUncompressedAvailable, m_bIsCompressionAvailable, m_bIsRedundancyAvailable, m_bIsIPv6Available,
        m_bIs12BitAvailable;
    uint32_t m_uiControlNetworkCount, m_eMediaNetworkSpeed, m_uiMediaNetworkCount, m_eConnectorType,
        m_uiVideoInCount, m_uiVideoOutCount,
        m_uiRxVideoStreamCount, m_uiRxAudioStreamCount, m_uiRxAncStreamCount, m_uiRxUsbStreamCount,
        m_uiTxVideoStreamCount, m_uiTxAudioStreamCount, m_uiTxAncStreamCount, m_uiTxUsbStreamCount;
} Cip_Caps;

typedef struct {
    char m_szSenderIP[MAX_IP_SIZE];
    uint32_t m_uiServerPort;
    uint8_t m_aucKeyGenerator[PEP_KEY_GENERATOR_SIZE];
    uint64_t m_uiIV;
    uint32_t m_uiKeyVersion;
    uint64_t m_ui64KeyId;
    BOOL32 m_Enable;
    uint8_t m_auiSenderReceiverId[PEP_PRIVACY_KEY_SIZE];
} Cip_Usb;

typedef struct { BOOL32 m_bToggleTxRx, m_bConfigReset, m_bDisplayTestMode, m_bSoftReset; } Cip_ButtonStateAction;

typedef struct { BOOL32 m_bSdpQuickConnectEnable; uint32_t m_eConnectionMode, m_uiConnectionModeVersion; } Cip_MasterEnable;

typedef struct {
    BOOL32 m_bIsInputConnected;
    uint32_t m_uiCurrentInputEdidSize;
    uint8_t m_auiCurrentInputEdid[CIP_MAX_EDID_BUFFER_SIZE];
    BOOL32 m_bIsOutputConnected;
    uint32_t m_uiCurrentOuputEdidSize;
    uint8_t m_auiCurrentOutputEdid[CIP_MAX_EDID_BUFFER_SIZE];
} Cip_CurrentHdmiState;

typedef struct {
    BOOL32 m_bEnable;
    uint32_t m_uiPositionX, m_uiPositionY, m_uiWidth, m_uiHeight, m_uiSrfIndex, m_eOpacity;
} Cip_Overlay;

typedef struct {
    uint32_t m_eState;
    int32_t m_iLogSyncInterval, m_iOffsetFromMaster_s, m_iOffsetFromMaster_ns;
    uint8_t m_auiClockIdentity[8];
    BOOL32 m_bIsNmosResourcesRegistered, m_bIsPowerOverEthernetPresent;
    uint32_t m_iTemperature, m_iTemperatureLimit;
    BOOL32 m_bFrameBufferPresent;
    Cip_VideoStatus m_oFrameBuffer;
    BOOL32 m_abVideoPresent[CIPAPI_MAX_VIDEO];
    Cip_VideoStatus m_aoVideo[CIPAPI_STATUS_SLOTS];
    BOOL32 m_abNetAudioPresent[CIPAPI_MAX_AUDIO];
    Cip_AudioStatus m_aoNetAudio[CIPAPI_STATUS_SLOTS];
    BOOL32 m_abAudioPresent[CIPAPI_MAX_AUDIO];
    Cip_AudioStatus m_aoAudio[CIPAPI_STATUS_SLOTS];
    Cip_StreamStatus m_aoStreams[CIPAPI_STATUS_SLOTS];
    Cip_NetworkInfo m_aoNetworks[CIPAPI_MAX_NETWORK_INTERFACES];
    Cip_Usb m_oUsbInfo;
    Cip_MasterEnable m_oMasterEnable;
    Cip_CurrentHdmiState m_oHdmiState;
    Cip_ButtonStateAction m_oButtonStateAction;
    Cip_Overlay m_oOverlay;
} Cip_Status;

typedef struct { IPv4Settings m_oIPv4Settings; IPv6Settings m_oIPv6Settings; } Cip_NetworkConfig;

typedef struct {
    String128 m_szHostname;
    String128 m_szServiceName;
    uint32_t m_oIgmpControl;
    Cip_NetworkConfig m_aoNetwork[CIPAPI_MAX_NETWORK_INTERFACES];
} Cip_NetworkConfigs;

typedef struct { String64 m_oGroupName; } Cip_NmosInterface;

typedef struct {
    BOOL32 m_bIsEnabled;
    uint32_t m_eMode;
    BOOL32 m_bIsIPv6;
    uint32_t m_uiDomain;
    int32_t m_iLogSyncInterval, m_iLogAnnounceInterval, m_iLogDelayReqInterval;
    BOOL32 m_bIsDelayReqEnabled;
    int32_t m_iPriority1, m_iPriority2;
} Cip_PtpControl;

typedef struct {
    BOOL32 m_bIsEnabled, m_bIsIPv6;
    uint32_t m_oSelectionType;
    String256 m_oName, m_oHost;
    uint16_t m_uiPort, m_uiReserved;
    uint32_t m_eApiVersion;
    BOOL32 m_bIsSecured;
    uint32_t m_eSelectPrivateKey;
    BOOL32 m_bIsClientServerRole;
} Cip_NmosServerApiConfig;

typedef struct {
    BOOL32 m_bIsEnabled;
    uint32_t m_uiInterface;
    BOOL32 m_bIsIPv6;
    uint16_t m_uiPort, m_uiReserved;
    BOOL32 m_bIsSecured;
    uint32_t m_eSelectPrivateKey;
    BOOL32 m_bIsClientServerRole;
    Cip_NmosServerApiConfig m_oRegisterApiServer;
    String64 m_oNodeLabel;
    String128 m_oNodeDescription;
    String64 m_oDeviceLabel;
    String128 m_oDeviceDescription;
} Cip_NmosRegisterServer;

typedef struct { uint8_t m_auiEdidBuffer[CIP_MAX_EDID_BUFFER_SIZE]; } Edid;

typedef struct {
    BOOL32 m_bIsEdidOverrideEnabled;
    uint32_t m_eSelectEdid;
    BOOL32 m_bEnableNvdRgbLimWA;
    Edid m_auiEdidOverrideBuffer[1];
    uint32_t m_uiEdidOverrideBufferSize[1];
    uint32_t m_auiEdidVersion[1];
    uint32_t m_uiNmosBaseEdidVersion, m_uiNmosBaseEdidSize;
    Edid m_auiNmosBaseEdid;
    uint32_t m_uiNmosEffectiveEdidSize;
    Edid m_auiNmosEffectiveEdid;
    uint32_t m_eNoSignalOption, m_eSynchronizationType, m_uiAudioSelectSource;
} Cip_VideoIn;

typedef struct {
    uint32_t m_eSelectResolution, m_uiWidth, m_uiHeight, m_uiRefreshRateNum, m_uiRefreshRateDen, m_eScan,
        m_eSelectPixelFormat, m_ePixelFormat, m_eColorTcs, m_eColorSpace;
    BOOL32 m_bIsEdidOverrideEnabled;
    uint32_t m_eSelectEdid;
    Edid m_auiEdidOverrideBuffer[1];
    uint32_t m_uiEdidOverrideBufferSize[1];
    uint32_t m_auiEdidVersion[1];
    uint32_t m_uiNmosEdidSize;
    Edid m_auiNmosEdid;
    uint32_t m_eNoSignalOption, m_eSynchronizationType;
    float m_fSynchronizationOffset;
} Cip_VideoOut;

typedef struct {
    BOOL32 m_bAreButtonsLocked;
    uint32_t m_eSelectPrivateKey;
    BOOL32 m_bIsClientServerRole, m_bIsTestSignalEnabled;
    uint32_t m_eTestSignalMode;
    BOOL32 m_bIsWatchdogEnabled;
    uint32_t m_uiInternalControl, m_uiTroubleshootingControl, m_uiHubPosition, m_uiReserved;
} Cip_Other;

/* An IPv4 address sits in the first 4 bytes (network order), an IPv6 address in all 16. */
typedef struct { uint8_t addr[16]; uint16_t m_uiPort; } Cip_StreamInterface;

typedef struct {
    char m_szProtocol[PEP_MAX_MODE_STRING_SIZE];
    char m_szMode[PEP_MAX_MODE_STRING_SIZE];
    uint8_t m_oKeyGenerator[PEP_KEY_GENERATOR_SIZE];
    uint32_t m_uiKeyVersion;
    uint64_t m_ui64KeyId;
    uint8_t m_oKs[PEP_KEY_GENERATOR_SIZE];
    uint8_t m_oRiv[PEP_IV_SIZE];
    uint16_t m_uiPepFullRefreshId, m_uiPepShortRefreshId;
    BOOL32 m_bActive;
    uint32_t Unused;
} PrivacyStreamInfo;

typedef struct {
    uint32_t m_eStreamType;
    BOOL32 m_bMasterEnable, m_bRtpEnable;
    uint32_t m_eStatus;
    String64 m_oLabel, m_oDescription;
    String64 m_aoHints[1];
    String128 m_oSdpUrl;
    uint32_t m_uiMediaCount;
    BOOL32 m_bIsIPv6Enabled, m_bIsRedundancyEnabled;
    uint32_t m_uiRtpSyncSourceId, m_uiRtpTimeToLive, m_uiRtpPayloadType;
    Cip_StreamInterface m_oSrc, m_oDst, m_oRedundancySrc, m_oRedundancyDst;
    char m_szHdcpIpAddress[MAX_IP_SIZE];
    uint16_t m_uiHdcpPort;
    char m_szHdcpNodeId[MAX_IP_SIZE - 3];
    char m_szHdcpPortId[MAX_IP_SIZE - 25];
    uint16_t m_uiHdcpId;
    BOOL32 m_bIsIPMXEnabled;
    uint32_t m_uiLinkOffsetDelay;
    uint64_t m_uiTsRefClockId;
    uint8_t m_auiSenderReceiverId[PEP_PRIVACY_KEY_SIZE];
    BOOL32 m_bEnableHdcp, m_bIsHdcpAllowed;
    PrivacyStreamInfo m_oPrivacyInfo;
} Cip_BaseStream;

typedef struct {
    Cip_BaseStream m_oBaseStream;
    uint32_t m_eSelectResolution, m_eSelectPixelFormat, m_uiWidth, m_uiHeight, m_uiRefreshRateNum,
        m_uiRefreshRateDen, m_eScan;
    uint64_t m_uiPixelClock;
    uint32_t m_uiHTotal, m_uiVTotal, m_ePixelFormat, m_eColorTcs, m_eColorSpace, m_eColorRange, m_uiCodec;
    BOOL32 m_bIsIntraCompression;
    float m_fBitRateUHD, m_fBitRateHD;
    uint32_t m_uiBitrateKbits;
    BOOL32 m_bEnableGappedMode;
} Cip_VideoStream;

typedef struct {
    Cip_BaseStream m_oBaseStream;
    uint32_t m_eAudioFormat, m_uiBitDepth, m_uiSampleRate, m_uiChannelNumber;
    float m_fPacketTime;
    uint32_t m_uiMeasSmplRate;
} Cip_AudioStream;

typedef struct { uint32_t m_uiVolRight, m_uiVolLeft; BOOL32 m_bIsMuteEnabled; } Cip_Volume;
typedef struct { BOOL32 m_bEnablePassthrough; } Cip_Passthrough;
typedef struct { BOOL32 m_bLocateDeviceRequested; } Cip_LocateDevice;

typedef struct {
    uint32_t uiLength, uiKeyVersion;
    uint64_t ui64KeyId;
    uint8_t aPSK[32];
    uint8_t au8PrivacySessionKey[16];
} PSK_Info;

typedef struct {
    uint32_t m_oPrivacyControl;
    PSK_Info m_aoPSK[PEP_MAX_PSK];
    uint64_t m_aui64KeyId[PEP_MAX_PSK];
} Cip_Privacy;

typedef struct {
    uint32_t m_uiDiagStreamIndex, m_uiDiagExpectedJitter, m_eCaptureRejectedPackets;
    BOOL32 m_bPushIGMPReports;
} Cip_TelemetryControl;

typedef struct {
    uint32_t m_uiStreamIndex, m_uiMissingPacketMain, m_uiMissingPacketSec, m_uiFecCorErr, m_uiReplay, m_uiSkip,
        m_uiFrameErr, m_uiFirstPacketToNextFrame, m_uiFirstPacketToLastPacket, m_uiFirstPacketVsRedundancy,
        m_uiFirstPacketWdmaVsVout;
    BOOL32 m_bFirstPacketOnPrimary;
    uint32_t m_uiJitterValue;
    BOOL32 m_bPktDetectedMac, m_bPktDetectedUdp, m_bPktDetectedPType;
    uint32_t m_auiIgmpQueryCounter[CIPAPI_MAX_NETWORK_INTERFACES - 1];
    uint32_t m_uiBitrateInInterface0, m_uiBitrateInInterface1, m_uiBitrateOutInterface0, m_uiBitrateOutInterface1;
} Cip_TelemetryInfo;

typedef struct {
    uint64_t m_uiTimestamp;
    uint32_t m_eService, m_eMessage, m_uiParam0, m_uiParam1;
    String256 m_pszStrParam, m_pszDstMessage;
} Cip_ServiceStatus;

typedef struct {
    BOOL32 m_bIsNmosResourcesRegistered;
    uint32_t m_uiReserved;
    Cip_NmosServerApiConfig m_oRegisterApiServer;
    Cip_ServiceStatus m_aoServicesStatus[USERLOG_SRV_LAST];
} Cip_DeviceStatus;

#pragma pack(pop)

#endif
