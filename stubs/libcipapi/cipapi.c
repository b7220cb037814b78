/*
 * Stand-in for the R5 board's control library, libcipapi.so (the device's native library, not
 * available here). ConvertIP loads it through DllImport("libcipapi"), see
 * 004_ConvertIP/src/Abstraction/CIPApi.cs. There is no board and no media plane: each Cip_Set*
 * keeps what it is given and the matching Cip_Get* returns it; the get-only calls (Cip_GetStatus,
 * Cip_GetCaps, Cip_GetDeviceStatus, Cip_GetTelemetryInfo) are built from that kept state. Every
 * call fails (CipRet_Fail) until Cip_Init, and again once each Cip_Init has had its Cip_Release.
 *
 * The initial state is that of a receiver or a transmitter, chosen at Cip_Init by the environment
 * variable CIPAPI_STUB_MODE=rx|tx (default tx), and so is the codec of the firmware it runs:
 * CIPAPI_STUB_CODEC=jpegxs|colibri (default jpegxs). Nothing is kept across processes, but the
 * board starts with the interface addresses that ConvertIP keeps for it in
 * /rw/config/r5/network-config.bin, and a transmitter's streams leave from its first media port.
 */
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "cipapi.h"

#define EXPORT __attribute__((visibility("default")))

/* Enum values of NativeMethods.cs used in the initial state. */
enum { SIGNAL_DISABLED = 0, SIGNAL_ACTIVE = 1 };
enum { PTP_MODE_FOLLOWER = 0, PTP_MODE_BMC, PTP_MODE_LEADER };
enum { PTP_STATE_DISABLED = 0, PTP_STATE_LEADER, PTP_STATE_FOLLOWER_NO_LEADER_FOUND };
enum { HM_VIDEO_STREAM = 1, HM_AUDIO_STREAM = 2 };
enum { NETWORK_PORT_RJ45_1G = 5, NETWORK_PORT_SFP_10G = 8 };
enum { NETWORK_SPEED_10G = 2, NETWORK_SPEED_1G = 4 };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int seeded, initialised, rx, jpegxs; /* initialised counts Cip_Init calls not yet released */

static struct {
    Cip_Version version;
    Cip_Caps caps;
    Cip_CurrentHdmiState hdmi;
    Cip_NetworkConfigs net;
    HmMacAddr mac[CIPAPI_MAX_NETWORK_INTERFACES];
    Cip_VideoIn videoIn;
    Cip_VideoOut videoOut;
    Cip_PtpControl ptp;
    Cip_MasterEnable master;
    Cip_Other other;
    Cip_VideoStream video[CIPAPI_MAX_VIDEO];
    Cip_AudioStream audio[CIPAPI_MAX_AUDIO];
    Cip_NmosInterface nmosInterface;
    Cip_NmosRegisterServer nmos;
    Cip_Overlay overlay;
    Cip_Privacy privacy;
    Cip_TelemetryControl telemetry;
    Cip_Volume volume;
    Cip_Passthrough passthrough;
    Cip_LocateDevice locate;
    Cip_Usb usb;
} st;

static void set_ip4(Cip_StreamInterface *i, uint8_t a, uint8_t b, uint8_t c, uint8_t d, uint16_t port)
{
    i->addr[0] = a; i->addr[1] = b; i->addr[2] = c; i->addr[3] = d;
    i->m_uiPort = port;
}

static void seed_stream(Cip_BaseStream *b, uint32_t type, const char *label, uint8_t group, uint8_t index)
{
    b->m_eStreamType = type;
    b->m_bRtpEnable = 1;
    strcpy(b->m_oLabel.szValue, label);
    b->m_uiMediaCount = 1;
    b->m_uiRtpTimeToLive = 64;
    b->m_uiRtpPayloadType = type == HM_VIDEO_STREAM ? 96 : 97;
    set_ip4(&b->m_oDst, 239, 0, group, index + 1, 5004);
    set_ip4(&b->m_oRedundancyDst, 239, 1, group, index + 1, 5004);
}

/* Called once, under the lock, at the first Cip_Init. */
static void seed(void)
{
    const char *mode = getenv("CIPAPI_STUB_MODE");
    rx = mode != NULL && strcmp(mode, "rx") == 0;
    const char *codec = getenv("CIPAPI_STUB_CODEC");
    jpegxs = codec == NULL || strcmp(codec, "colibri") != 0;

    st.version = (Cip_Version){ .m_uiMajor = 1, .m_uiMinor = 0, .m_uiBuild = 1 };

    Cip_Caps *c = &st.caps;
    c->m_bIsRX = rx;
    c->m_bIsJpegxsLicenseInstalled = c->m_bIsHdcpSupported = c->m_bIsUncompressedSupported = 1;
    c->m_bIsCompressionSupported = c->m_bIsRedundancySupported = 1;
    c->m_bIsJpegxsSupported = jpegxs;
    c->m_bIsIPv6Supported = c->m_bIsUncompressedAvailable = c->m_bIsCompressionAvailable = 1;
    c->m_bIsRedundancyAvailable = c->m_bIsIPv6Available = c->m_bIs12BitAvailable = 1;
    c->m_uiControlNetworkCount = 1;
    c->m_eMediaNetworkSpeed = NETWORK_SPEED_10G;
    c->m_uiMediaNetworkCount = 2;
    c->m_eConnectorType = 1; /* CONNECTOR_TYPE_HDMI */
    c->m_uiVideoInCount = !rx;
    c->m_uiVideoOutCount = rx;
    c->m_uiRxVideoStreamCount = c->m_uiRxAudioStreamCount = c->m_uiRxUsbStreamCount = rx;
    c->m_uiTxVideoStreamCount = c->m_uiTxAudioStreamCount = c->m_uiTxUsbStreamCount = !rx;

    strcpy(st.net.m_szHostname.szValue, rx ? "r5-rx" : "r5-tx");
    st.net.m_oIgmpControl = 2; /* IGMP_VER_3 */
    for (int i = 0; i < CIPAPI_MAX_NETWORK_INTERFACES; i++) {
        /* DHCP with no server answering: no address until one is set statically. */
        st.net.m_aoNetwork[i].m_oIPv4Settings.m_bMDNS = st.net.m_aoNetwork[i].m_oIPv4Settings.m_bLLMNR = 1;
        /* Locally administered MAC addresses, distinct between the rx and tx stand-ins. */
        uint8_t mac[6] = { 0x02, 0x00, 0x00, 0x00, (uint8_t)(rx ? 2 : 1), (uint8_t)i };
        memcpy(st.mac[i].auiMac, mac, 6);
    }

    Cip_NetworkConfigs saved;
    FILE *f = fopen("/rw/config/r5/network-config.bin", "rb");
    if (f != NULL) {
        if (fread(&saved, sizeof saved, 1, f) == 1)
            memcpy(st.net.m_aoNetwork, saved.m_aoNetwork, sizeof saved.m_aoNetwork);
        fclose(f);
    }

    st.videoIn.m_uiAudioSelectSource = 2; /* AudioSource.Digital */
    st.videoOut.m_uiWidth = 1920;
    st.videoOut.m_uiHeight = 1080;
    st.videoOut.m_uiRefreshRateNum = 60;
    st.videoOut.m_uiRefreshRateDen = 1;
    st.videoOut.m_ePixelFormat = 5; /* YUV_10_422 */

    st.ptp = (Cip_PtpControl){ .m_bIsEnabled = 1, .m_eMode = PTP_MODE_FOLLOWER, .m_uiDomain = 127,
        .m_iLogSyncInterval = -3, .m_iLogAnnounceInterval = -2, .m_iLogDelayReqInterval = -3,
        .m_bIsDelayReqEnabled = 1, .m_iPriority1 = 128, .m_iPriority2 = 128 };
    st.master.m_eConnectionMode = 3; /* NMOS */
    st.other.m_bIsWatchdogEnabled = 1;

    for (int i = 0; i < CIPAPI_MAX_VIDEO; i++) {
        Cip_VideoStream *v = &st.video[i];
        seed_stream(&v->m_oBaseStream, HM_VIDEO_STREAM, "Video", 0, (uint8_t)i);
        v->m_uiWidth = 1920;
        v->m_uiHeight = 1080;
        v->m_uiRefreshRateNum = 60;
        v->m_uiRefreshRateDen = 1;
        v->m_ePixelFormat = 5;  /* YUV_10_422 */
        v->m_uiCodec = jpegxs ? 0x02 : 0x04; /* HM_VIDEOCODEC_JPEGXS or _COLIBRI */
        v->m_fBitRateHD = 300;
        v->m_fBitRateUHD = 1200;
    }
    for (int i = 0; i < CIPAPI_MAX_AUDIO; i++) {
        Cip_AudioStream *a = &st.audio[i];
        seed_stream(&a->m_oBaseStream, HM_AUDIO_STREAM, "Audio", 1, (uint8_t)i);
        a->m_eAudioFormat = 2; /* L24 */
        a->m_uiBitDepth = 24;
        a->m_uiSampleRate = a->m_uiMeasSmplRate = 48000;
        a->m_uiChannelNumber = 2;
        a->m_fPacketTime = 1.0f;
    }

    st.nmos.m_bIsEnabled = 1;
    st.nmos.m_uiPort = 80;
    strcpy(st.nmos.m_oNodeLabel.szValue, st.net.m_szHostname.szValue);
    strcpy(st.nmos.m_oDeviceLabel.szValue, st.net.m_szHostname.szValue);
    st.nmos.m_oRegisterApiServer.m_oSelectionType = 1; /* DNS_MDNS */
    st.nmos.m_oRegisterApiServer.m_uiPort = 80;
    st.nmos.m_oRegisterApiServer.m_eApiVersion = 4; /* NMOS_API_VER_1_3 */

    st.volume = (Cip_Volume){ .m_uiVolRight = 50, .m_uiVolLeft = 50 };
}

/* Every call but Init and Release fails on a null pointer or when the library is not initialised;
 * otherwise it runs between enter() and leave(), under the lock. */
static int enter(const void *p)
{
    if (p == NULL)
        return 0;
    pthread_mutex_lock(&lock);
    if (!initialised)
        pthread_mutex_unlock(&lock);
    return initialised;
}

static Cip_RetCode leave(void)
{
    pthread_mutex_unlock(&lock);
    return CipRet_Ok;
}

static Cip_RetCode copy(void *to, const void *from, size_t n)
{
    if (to == NULL || !enter(from))
        return CipRet_Fail;
    memcpy(to, from, n);
    return leave();
}

#define GET_SET(Name, Type, field) \
    EXPORT Cip_RetCode Cip_Get##Name(Type *p) { return copy(p, &st.field, sizeof st.field); } \
    EXPORT Cip_RetCode Cip_Set##Name(const Type *p) { return copy(&st.field, p, sizeof st.field); }

GET_SET(NetworkConfig, Cip_NetworkConfigs, net)
GET_SET(VideoIn, Cip_VideoIn, videoIn)
GET_SET(VideoOut, Cip_VideoOut, videoOut)
GET_SET(PtpControl, Cip_PtpControl, ptp)
GET_SET(MasterEnable, Cip_MasterEnable, master)
GET_SET(Other, Cip_Other, other)
GET_SET(NmosInterface, Cip_NmosInterface, nmosInterface)
GET_SET(NmosRegisterServer, Cip_NmosRegisterServer, nmos)
GET_SET(Overlay, Cip_Overlay, overlay)
GET_SET(Privacy, Cip_Privacy, privacy)
GET_SET(TelemetryControl, Cip_TelemetryControl, telemetry)
GET_SET(Volume, Cip_Volume, volume)
GET_SET(Passthrough, Cip_Passthrough, passthrough)
GET_SET(LocateDevice, Cip_LocateDevice, locate)
GET_SET(Usb, Cip_Usb, usb)

EXPORT Cip_RetCode Cip_GetCurrentHdmiState(Cip_CurrentHdmiState *p) { return copy(p, &st.hdmi, sizeof st.hdmi); }
EXPORT Cip_RetCode Cip_GetVersion(Cip_Version *p) { return copy(p, &st.version, sizeof st.version); }

/* A transmitter's stream leaves from the static address of its first media port. */
static Cip_RetCode source(Cip_RetCode r, Cip_BaseStream *b)
{
    const IPv4Settings *n = &st.net.m_aoNetwork[1].m_oIPv4Settings;
    if (r == CipRet_Ok && !rx && n->m_bStatic)
        memcpy(b->m_oSrc.addr, &n->m_oAddress, 4);
    return r;
}

EXPORT Cip_RetCode Cip_SetVideoStream(uint32_t i, const Cip_VideoStream *p)
{
    return i < CIPAPI_MAX_VIDEO ? copy(&st.video[i], p, sizeof *p) : CipRet_Fail;
}
EXPORT Cip_RetCode Cip_GetVideoStream(uint32_t i, Cip_VideoStream *p)
{
    return i < CIPAPI_MAX_VIDEO ? source(copy(p, &st.video[i], sizeof *p), &p->m_oBaseStream) : CipRet_Fail;
}
EXPORT Cip_RetCode Cip_SetAudioStream(uint32_t i, const Cip_AudioStream *p)
{
    return i < CIPAPI_MAX_AUDIO ? copy(&st.audio[i], p, sizeof *p) : CipRet_Fail;
}
EXPORT Cip_RetCode Cip_GetAudioStream(uint32_t i, Cip_AudioStream *p)
{
    return i < CIPAPI_MAX_AUDIO ? source(copy(p, &st.audio[i], sizeof *p), &p->m_oBaseStream) : CipRet_Fail;
}

EXPORT Cip_RetCode Cip_Init(void)
{
    pthread_mutex_lock(&lock);
    if (!seeded) {
        seed();
        seeded = 1;
    }
    initialised++;
    pthread_mutex_unlock(&lock);
    return CipRet_Ok;
}

EXPORT Cip_RetCode Cip_Release(void)
{
    pthread_mutex_lock(&lock);
    if (initialised > 0)
        initialised--;
    pthread_mutex_unlock(&lock);
    return CipRet_Ok;
}

/* The host name is kept once, in the network configuration. */
EXPORT Cip_RetCode Cip_GetCaps(Cip_Caps *p)
{
    if (!enter(p))
        return CipRet_Fail;
    *p = st.caps;
    memcpy(p->m_oHostname.szValue, st.net.m_szHostname.szValue, sizeof p->m_oHostname.szValue - 1);
    return leave();
}

EXPORT Cip_RetCode Cip_GetTelemetryInfo(Cip_TelemetryInfo *p)
{
    /* No packets flow, so every counter is zero; the stream is the one chosen for diagnostics. */
    if (!enter(p))
        return CipRet_Fail;
    *p = (Cip_TelemetryInfo){ .m_uiStreamIndex = st.telemetry.m_uiDiagStreamIndex };
    return leave();
}

EXPORT Cip_RetCode Cip_GetDeviceStatus(Cip_DeviceStatus *p)
{
    if (!enter(p))
        return CipRet_Fail;
    memset(p, 0, sizeof *p);
    p->m_oRegisterApiServer = st.nmos.m_oRegisterApiServer;
    for (uint32_t i = 0; i < USERLOG_SRV_LAST; i++)
        p->m_aoServicesStatus[i].m_eService = i;
    return leave();
}

/* Pixel format (XwPixelFormat) to colour format (XwColorFmt): the inverse of
 * ConvertIPActions.ConvertColorFmtToXwPixelFormat. */
static XwColorFmt color_format(uint32_t pf)
{
    static const uint32_t chroma[] = { 420, 422, 444 }, depth[] = { 8, 10, 12 };
    XwColorFmt f = { 0 };
    if (pf >= 1 && pf <= 9)
        f = (XwColorFmt){ 5 /* YUV_709 */, 2 /* Limited */, chroma[(pf - 1) / 3], depth[(pf - 1) % 3], 1 /* SDR */ };
    else if (pf >= 10 && pf <= 12)
        f = (XwColorFmt){ 2 /* RGB_709 */, 1 /* Full */, 444, depth[pf - 10], 1 };
    return f;
}

static void video_status(Cip_VideoStatus *s, const Cip_VideoStream *v)
{
    s->m_oResolutionDesc = (Cip_VideoDesc){ v->m_uiWidth, v->m_uiHeight, color_format(v->m_ePixelFormat) };
    s->m_oFrameRateDesc = (Cip_FrameRateDesc){ v->m_uiRefreshRateNum, v->m_uiRefreshRateDen, v->m_eScan };
    s->m_bIsCompressed = v->m_uiCodec != 0x01; /* not HM_VIDEOCODEC_RAW */
}

/* An enabled stream counts as running: there is no media plane to say otherwise. */
static void stream_status(Cip_StreamStatus *s, const Cip_BaseStream *b)
{
    s->m_eState = b->m_bMasterEnable ? SIGNAL_ACTIVE : SIGNAL_DISABLED;
}

EXPORT Cip_RetCode Cip_GetStatus(Cip_Status *p)
{
    static Cip_Status s;
    if (!enter(p))
        return CipRet_Fail;
    memset(&s, 0, sizeof s);

    /* Alone on its network: a follower finds no leader, a leader or BMC clock leads. */
    s.m_eState = !st.ptp.m_bIsEnabled ? PTP_STATE_DISABLED
        : st.ptp.m_eMode == PTP_MODE_FOLLOWER ? PTP_STATE_FOLLOWER_NO_LEADER_FOUND : PTP_STATE_LEADER;
    s.m_iLogSyncInterval = st.ptp.m_iLogSyncInterval;
    const uint8_t *m = st.mac[1].auiMac; /* EUI-64 clock identity of the first media port */
    uint8_t id[8] = { m[0], m[1], m[2], 0xFF, 0xFE, m[3], m[4], m[5] };
    memcpy(s.m_auiClockIdentity, id, 8);

    s.m_iTemperature = 45;
    s.m_iTemperatureLimit = 90;

    /* A receiver shows the stream it renders; a transmitter the input it captures. */
    const Cip_VideoStream *v = &st.video[0];
    s.m_abVideoPresent[0] = rx ? v->m_oBaseStream.m_bMasterEnable : st.hdmi.m_bIsInputConnected;
    if (s.m_abVideoPresent[0] || rx) /* a receiver's output keeps its mode without a stream (the OSD shows on it) */
        video_status(&s.m_aoVideo[0], v);
    s.m_bFrameBufferPresent = 1;
    video_status(&s.m_oFrameBuffer, v);

    const Cip_AudioStream *a = &st.audio[1];
    for (int i = 0; i < 2; i++) {
        s.m_abAudioPresent[i] = s.m_abVideoPresent[0];
        s.m_aoAudio[i].m_oAudioDesc.m_oAudioFormat = (XwAudioFmt){ 0 /* PCM */, a->m_uiSampleRate,
            a->m_uiBitDepth, a->m_uiChannelNumber, a->m_uiMeasSmplRate, 0 };
    }

    /* NMOS indexes: video 0 on a transmitter and 1 on a receiver, audio 1 and 2, USB 3. */
    stream_status(&s.m_aoStreams[rx ? 1 : 0], &v->m_oBaseStream);
    stream_status(&s.m_aoStreams[2], &a->m_oBaseStream);
    if (!rx)
        stream_status(&s.m_aoStreams[1], &a->m_oBaseStream);
    s.m_aoStreams[3].m_eState = st.usb.m_Enable ? SIGNAL_ACTIVE : SIGNAL_DISABLED;

    for (int i = 0; i < CIPAPI_MAX_NETWORK_INTERFACES; i++) {
        Cip_NetworkInfo *n = &s.m_aoNetworks[i];
        n->m_oMacAddress = st.mac[i];
        n->m_eNetworkPortState = i == 0 ? NETWORK_PORT_RJ45_1G : NETWORK_PORT_SFP_10G;
        n->m_oSfpHardwareDetectedSpeed = i == 0 ? NETWORK_SPEED_1G : NETWORK_SPEED_10G;
        n->m_iTemp = i == 0 ? 0 : 40;
        n->m_oIPv4Settings = st.net.m_aoNetwork[i].m_oIPv4Settings;
        n->m_oIPv6Settings = st.net.m_aoNetwork[i].m_oIPv6Settings;
        if (!n->m_oIPv4Settings.m_bStatic) { /* no DHCP server answers */
            n->m_oIPv4Settings.m_oAddress = n->m_oIPv4Settings.m_oSubnetMask = 0;
            n->m_oIPv4Settings.m_oGateway = n->m_oIPv4Settings.m_oDnsAddress = 0;
        }
    }

    s.m_oUsbInfo = st.usb;
    s.m_oMasterEnable = st.master;
    s.m_oHdmiState = st.hdmi;
    s.m_oOverlay = st.overlay;
    memcpy(p, &s, sizeof s);
    return leave();
}
