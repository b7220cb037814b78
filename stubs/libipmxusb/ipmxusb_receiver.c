/*
 * Stand-in for the device's libIPMXUSBReceiver.so (USB-over-IP, the side that presents the shared
 * USB devices to its host), which 012_NativeMethodsUSB/src/IpmxUsb.cs imports (TxMgr_*). There is
 * no USB hardware and no network link here: it keeps the receiver settings, the sender key
 * material and the connection target that are set.
 *
 * The callback given to TxMgr_StartReceiver is called on a native thread (events.h), with szParams
 * the server address:
 *   ServerAdd (2), then ServerConnected (4)        after TxMgr_Connect
 *   ServerDisconnected (5), then ServerRemove (3)  after TxMgr_Disconnect of that server
 */
#include <stdint.h>
#include "events.h"

enum { Ok = 0, Fail = -1, InvalidParameter = -2, DeviceBusy = -7 };
enum { EV_SERVER_ADD = 2, EV_SERVER_REMOVE = 3, EV_SERVER_CONNECTED = 4, EV_SERVER_DISCONNECTED = 5 };

#define TXMGR_BUILD 7
#define TEXT_SIZE 64
#define MAX_SENDERS 16

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct {
    int started;
    char interface_name[TEXT_SIZE], serial[TEXT_SIZE];
    uint32_t port;
    int mptcp;
    struct sender { char id[TEXT_SIZE]; uint32_t port; uint8_t psk[16], key_generator[16]; uint64_t iv; uint32_t key_version; } senders[MAX_SENDERS];
    int sender_count;
    char server[TEXT_SIZE];
    uint32_t heartbeat;
    int hid_captured;
} st;

EXPORT int TxMgr_BuildNumber(void) { return TXMGR_BUILD; }

/* Adds or replaces the key material of a sender, by its id. */
EXPORT void TxMgr_SenderInfo(const char *szSenderID, uint32_t uiServerPort, const uint8_t *aucPSK,
    const uint8_t *aucKeyGen, uint64_t uiIV, uint32_t uiKeyVersion)
{
    if (szSenderID == NULL || aucPSK == NULL || aucKeyGen == NULL)
        return;
    pthread_mutex_lock(&lock);
    int i = 0;
    while (i < st.sender_count && strcmp(st.senders[i].id, szSenderID) != 0)
        i++;
    if (i < MAX_SENDERS) {
        struct sender *s = &st.senders[i];
        if (i == st.sender_count)
            st.sender_count++;
        copy_out(s->id, TEXT_SIZE, szSenderID);
        s->port = uiServerPort;
        memcpy(s->psk, aucPSK, 16);
        memcpy(s->key_generator, aucKeyGen, 16);
        s->iv = uiIV;
        s->key_version = uiKeyVersion;
    }
    pthread_mutex_unlock(&lock);
}

EXPORT int TxMgr_StartReceiver(const char *szInterfaceName, uint32_t uiServerPort, const char *szReceiverSerial,
    event_callback cbManager, int32_t enableMPTCP)
{
    if (cbManager == NULL)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    int busy = st.started;
    if (!busy) {
        st.started = 1;
        copy_out(st.interface_name, TEXT_SIZE, szInterfaceName ? szInterfaceName : "");
        copy_out(st.serial, TEXT_SIZE, szReceiverSerial ? szReceiverSerial : "");
        st.port = uiServerPort;
        st.mptcp = enableMPTCP;
    }
    pthread_mutex_unlock(&lock);
    if (busy)
        return DeviceBusy;
    events_start(cbManager);
    return Ok;
}

EXPORT void TxMgr_StopReceiver(void)
{
    pthread_mutex_lock(&lock);
    int was = st.started;
    st.started = 0;
    st.server[0] = 0;
    pthread_mutex_unlock(&lock);
    if (was)
        events_stop();
}

EXPORT int TxMgr_Connect(const char *szIP, uint32_t uiHeartBeatCode)
{
    if (szIP == NULL || szIP[0] == 0)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    int started = st.started;
    if (started) {
        copy_out(st.server, TEXT_SIZE, szIP);
        st.heartbeat = uiHeartBeatCode;
    }
    pthread_mutex_unlock(&lock);
    if (!started)
        return Fail;
    events_post(EV_SERVER_ADD, szIP);
    events_post(EV_SERVER_CONNECTED, szIP);
    return Ok;
}

EXPORT void TxMgr_Disconnect(const char *szRxServer)
{
    pthread_mutex_lock(&lock);
    int connected = szRxServer != NULL && st.server[0] != 0 && strcmp(st.server, szRxServer) == 0;
    if (connected)
        st.server[0] = 0;
    pthread_mutex_unlock(&lock);
    if (connected) {
        events_post(EV_SERVER_DISCONNECTED, szRxServer);
        events_post(EV_SERVER_REMOVE, szRxServer);
    }
}

EXPORT void TxMgr_CaptureAndForwardHIDDevices(void) { st.hid_captured = 1; }
EXPORT void TxMgr_ReleaseHIDDevices(void) { st.hid_captured = 0; }
