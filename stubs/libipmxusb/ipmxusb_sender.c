/*
 * Stand-in for the device's libIPMXUSBSender.so (USB-over-IP, the side that shares its local USB
 * devices), which 012_NativeMethodsUSB/src/IpmxUsb.cs imports (RxMgr_*). There is no USB hardware
 * and no network link here: it keeps the server settings, the class, device and bus rules, the
 * hotkeys, the OSD state and the aggregated desktops that are set, and returns them on get. No
 * USB device is ever attached, so device lookups find nothing.
 *
 * The callback given to RxMgr_StartServer is called on a native thread (events.h), with szParams:
 *   Ready (1)        after RxMgr_StartServer       the server serial
 *   ClientSelect (4) after RxMgr_SelectReceiver    the selected receiver serial
 *   OSD (6)          when the OSD state changes    "1" shown, "0" hidden
 *   Down (16)        at RxMgr_StopServer           ""
 * The accept callback is kept; no client ever connects, so it is not called.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include "events.h"

enum { Ok = 0, Fail = -1, InvalidParameter = -2, DeviceBusy = -7 };
enum { EV_READY = 1, EV_CLIENT_SELECT = 4, EV_OSD = 6, EV_DOWN = 16 };
enum { RULE_NONE = 0, RULE_TYPE_NONE = 0, RULE_TYPE_BUS = 3, STATE_NOT_PRESENT = 0 };

#define RXMGR_BUILD 7
#define SERIAL_SIZE 64
#define CLASS_INDEX_COUNT 9
#define MAX_RULES 64
#define MAX_HOTKEYS 64
#define MAX_VIEWS 16

typedef int (*accept_callback)(const char *szSerialNumber);

struct rule { uint32_t device_id; char key[SERIAL_SIZE]; int rule; char receiver[SERIAL_SIZE]; };

struct view { char receiver[SERIAL_SIZE]; double region[4]; int surface[2], view[4]; int mapped; };
struct desktop { struct view views[MAX_VIEWS]; };

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static struct {
    int started;
    char interface_name[SERIAL_SIZE], serial[SERIAL_SIZE];
    uint32_t port;
    uint8_t psk[16];
    int mptcp;
    accept_callback accept;
    char selected[SERIAL_SIZE];
    int osd;
    int32_t class_rules[CLASS_INDEX_COUNT];
    struct rule device_rules[MAX_RULES], bus_rules[MAX_RULES];
    int device_rule_count, bus_rule_count;
    uint32_t hotkeys[MAX_HOTKEYS], hotkey_count;
    int aggregate, hide_cursor;
    intptr_t selected_desktop;
    uint8_t key_generator[16];
    uint64_t iv;
    uint32_t key_version;
    int has_key;
} st;

static void set_text(char *to, const char *s) { copy_out(to, SERIAL_SIZE, s ? s : ""); }

EXPORT int RxMgr_BuildNumber(void) { return RXMGR_BUILD; }

EXPORT int RxMgr_StartServer(const char *szInterfaceName, uint32_t uiServerPort, const char *szSerial,
    event_callback cbManager, accept_callback cbAccept, const uint8_t *aucPSK, int32_t enableMPTCP)
{
    if (cbManager == NULL || aucPSK == NULL)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    int busy = st.started;
    if (!busy) {
        st.started = 1;
        set_text(st.interface_name, szInterfaceName);
        set_text(st.serial, szSerial);
        st.port = uiServerPort;
        memcpy(st.psk, aucPSK, sizeof st.psk);
        st.mptcp = enableMPTCP;
        st.accept = cbAccept;
    }
    pthread_mutex_unlock(&lock);
    if (busy)
        return DeviceBusy;
    events_start(cbManager);
    events_post(EV_READY, st.serial);
    return Ok;
}

EXPORT void RxMgr_StopServer(void)
{
    pthread_mutex_lock(&lock);
    int was = st.started;
    st.started = 0;
    st.has_key = 0;
    st.accept = NULL;
    pthread_mutex_unlock(&lock);
    if (was) {
        events_post(EV_DOWN, "");
        events_stop();
    }
}

/* The key material of this server run: a random key generator and IV, made at the first call
 * after a start and returned unchanged until the server stops; each new one takes the next version. */
EXPORT int RxMgr_GetEncryptionKey(uint8_t *aucKeyGenerator, uint64_t *puiIV, uint32_t *puiKeyVersion)
{
    if (aucKeyGenerator == NULL || puiIV == NULL || puiKeyVersion == NULL)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    int ok = 1;
    if (!st.has_key) {
        FILE *f = fopen("/dev/urandom", "rb");
        ok = f != NULL && fread(st.key_generator, 16, 1, f) == 1 && fread(&st.iv, sizeof st.iv, 1, f) == 1;
        if (f != NULL)
            fclose(f);
        if (ok) {
            st.has_key = 1;
            ++st.key_version;
        }
    }
    if (ok) {
        memcpy(aucKeyGenerator, st.key_generator, 16);
        *puiIV = st.iv;
        *puiKeyVersion = st.key_version;
    }
    pthread_mutex_unlock(&lock);
    return ok ? Ok : Fail;
}

EXPORT int RxMgr_SelectReceiver(const char *szReceiver)
{
    pthread_mutex_lock(&lock);
    set_text(st.selected, szReceiver);
    pthread_mutex_unlock(&lock);
    events_post(EV_CLIENT_SELECT, szReceiver);
    return Ok;
}

static int set_osd(int on)
{
    pthread_mutex_lock(&lock);
    int changed = st.osd != on;
    st.osd = on;
    pthread_mutex_unlock(&lock);
    if (changed)
        events_post(EV_OSD, on ? "1" : "0");
    return Ok;
}

EXPORT int RxMgr_EnableOSD(void) { return set_osd(1); }
EXPORT int RxMgr_DisableOSD(void) { return set_osd(0); }
EXPORT int RxMgr_IsOSD(void) { return st.osd; }

/* No device is attached on any bus. */
EXPORT int RxMgr_GetDeviceInfo(const char *szBusID, uint32_t *puiDeviceID, uint32_t *puiClass,
    uint32_t *puiSerialSize, char *szDevSerial)
{
    (void)szBusID;
    if (puiDeviceID == NULL || puiClass == NULL || puiSerialSize == NULL)
        return InvalidParameter;
    *puiDeviceID = *puiClass = 0;
    copy_out(szDevSerial, *puiSerialSize, "");
    *puiSerialSize = 0;
    return Fail;
}

EXPORT uint32_t RxMgr_GetVendorName(const char *szBusID, uint32_t uiSize, char *szVendor)
{
    (void)szBusID;
    return copy_out(szVendor, uiSize, "");
}

EXPORT uint32_t RxMgr_GetProductName(const char *szBusID, uint32_t uiSize, char *szProduct)
{
    (void)szBusID;
    return copy_out(szProduct, uiSize, "");
}

EXPORT int RxMgr_GetState(const char *szBusID, char *szReceiver)
{
    (void)szBusID;
    copy_out(szReceiver, SERIAL_SIZE, "");
    return STATE_NOT_PRESENT;
}

EXPORT int RxMgr_SetClassRules(const int32_t *aeUsbRule)
{
    if (aeUsbRule == NULL)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    memcpy(st.class_rules, aeUsbRule, sizeof st.class_rules);
    pthread_mutex_unlock(&lock);
    return Ok;
}

EXPORT int RxMgr_GetClassRules(int32_t *aeUsbRule)
{
    if (aeUsbRule == NULL)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    memcpy(aeUsbRule, st.class_rules, sizeof st.class_rules);
    pthread_mutex_unlock(&lock);
    return Ok;
}

static struct rule *find_rule(struct rule *rules, int count, uint32_t device_id, const char *key)
{
    for (int i = 0; i < count; i++)
        if (rules[i].device_id == device_id && strcmp(rules[i].key, key ? key : "") == 0)
            return &rules[i];
    return NULL;
}

/* Adds or replaces the rule of (device id, key); the rule None removes it. */
static int set_rule(struct rule *rules, int *count, uint32_t device_id, const char *key, int rule, const char *receiver)
{
    pthread_mutex_lock(&lock);
    struct rule *r = find_rule(rules, *count, device_id, key);
    int result = Ok;
    if (rule == RULE_NONE) {
        if (r != NULL)
            *r = rules[--*count];
    } else if (r == NULL && *count == MAX_RULES) {
        result = Fail;
    } else {
        if (r == NULL)
            r = &rules[(*count)++];
        r->device_id = device_id;
        set_text(r->key, key);
        r->rule = rule;
        set_text(r->receiver, receiver);
    }
    pthread_mutex_unlock(&lock);
    return result;
}

/* Copies a found rule out under the lock. */
static int get_rule(struct rule *rules, int count, uint32_t device_id, const char *key, int32_t *eRule, char *szReceiver)
{
    if (eRule == NULL)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    struct rule *r = find_rule(rules, count, device_id, key);
    if (r != NULL) {
        *eRule = r->rule;
        copy_out(szReceiver, SERIAL_SIZE, r->receiver);
    }
    pthread_mutex_unlock(&lock);
    return r != NULL ? Ok : Fail;
}

EXPORT int RxMgr_SetDeviceRule(uint32_t uiDeviceID, const char *szDevSerial, int32_t eRule, const char *szReceiver)
{
    return set_rule(st.device_rules, &st.device_rule_count, uiDeviceID, szDevSerial, eRule, szReceiver);
}

EXPORT int RxMgr_SetBusRule(const char *szBusID, int32_t eRule, const char *szReceiver)
{
    return set_rule(st.bus_rules, &st.bus_rule_count, 0, szBusID, eRule, szReceiver);
}

EXPORT int RxMgr_GetDeviceRuleAtIndex(uint32_t uiIndex, char *szBusID, uint32_t *puiDeviceID, uint32_t *puiSerialSize,
    char *szDevSerial, int32_t *eRule, char *szReceiver)
{
    if (puiDeviceID == NULL || puiSerialSize == NULL || eRule == NULL)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    int found = uiIndex < (uint32_t)st.device_rule_count;
    if (found) {
        struct rule *r = &st.device_rules[uiIndex];
        copy_out(szBusID, SERIAL_SIZE, ""); /* the device is not attached */
        *puiDeviceID = r->device_id;
        *puiSerialSize = copy_out(szDevSerial, *puiSerialSize, r->key);
        *eRule = r->rule;
        copy_out(szReceiver, SERIAL_SIZE, r->receiver);
    }
    pthread_mutex_unlock(&lock);
    return found ? Ok : Fail;
}

EXPORT int RxMgr_GetDeviceRule(uint32_t uiDeviceID, const char *szDevSerial, int32_t *eRule, char *szReceiver)
{
    return get_rule(st.device_rules, st.device_rule_count, uiDeviceID, szDevSerial, eRule, szReceiver);
}

/* Only a bus rule applies: with no device on the bus, no class or device rule matches it. */
EXPORT int RxMgr_GetBusRule(const char *szBusID, int32_t *eRule, char *szReceiver, int32_t *peRuleType)
{
    if (peRuleType == NULL)
        return InvalidParameter;
    int result = get_rule(st.bus_rules, st.bus_rule_count, 0, szBusID, eRule, szReceiver);
    *peRuleType = result == Ok ? RULE_TYPE_BUS : RULE_TYPE_NONE;
    return result;
}

EXPORT int RxMgr_SetHotkeys(const uint32_t *puiHotKeys, uint32_t uiSize)
{
    if (uiSize > MAX_HOTKEYS || (uiSize > 0 && puiHotKeys == NULL))
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    memcpy(st.hotkeys, puiHotKeys, uiSize * sizeof *puiHotKeys);
    st.hotkey_count = uiSize;
    pthread_mutex_unlock(&lock);
    return Ok;
}

/* Desktop aggregation: a desktop keeps, per receiver, its region, surface and view. */
EXPORT void RxMgr_DefaultMode(void) { st.aggregate = 0; }

EXPORT void RxMgr_AggregateMode(int32_t eHideCursor)
{
    pthread_mutex_lock(&lock);
    st.aggregate = 1;
    st.hide_cursor = eHideCursor;
    pthread_mutex_unlock(&lock);
}

EXPORT int RxMgr_CreateDesktop(intptr_t *phDesktop)
{
    if (phDesktop == NULL)
        return InvalidParameter;
    struct desktop *d = calloc(1, sizeof *d);
    *phDesktop = (intptr_t)d;
    return d != NULL ? Ok : Fail;
}

EXPORT void RxMgr_DestroyDesktop(intptr_t hDesktop)
{
    pthread_mutex_lock(&lock);
    if (st.selected_desktop == hDesktop)
        st.selected_desktop = 0;
    pthread_mutex_unlock(&lock);
    free((struct desktop *)hDesktop);
}

/* The view of szReceiver in a desktop, added when create is set; NULL when absent or full. */
static struct view *find_view(intptr_t hDesktop, const char *szReceiver, int create)
{
    struct desktop *d = (struct desktop *)hDesktop;
    struct view *free_view = NULL;
    if (d == NULL || szReceiver == NULL)
        return NULL;
    for (int i = 0; i < MAX_VIEWS; i++) {
        if (d->views[i].mapped && strcmp(d->views[i].receiver, szReceiver) == 0)
            return &d->views[i];
        if (!d->views[i].mapped && free_view == NULL)
            free_view = &d->views[i];
    }
    if (!create || free_view == NULL)
        return NULL;
    memset(free_view, 0, sizeof *free_view);
    set_text(free_view->receiver, szReceiver);
    free_view->mapped = 1;
    return free_view;
}

EXPORT int RxMgr_MapTxRegion(intptr_t hDesktop, const char *szReceiver, double fLeft, double fTop, double fWidth, double fHeight)
{
    pthread_mutex_lock(&lock);
    struct view *v = find_view(hDesktop, szReceiver, 1);
    if (v != NULL) {
        double region[4] = { fLeft, fTop, fWidth, fHeight };
        memcpy(v->region, region, sizeof region);
    }
    pthread_mutex_unlock(&lock);
    return v != NULL ? Ok : InvalidParameter;
}

EXPORT int RxMgr_UnmapTxRegion(intptr_t hDesktop, const char *szReceiver)
{
    pthread_mutex_lock(&lock);
    struct view *v = find_view(hDesktop, szReceiver, 0);
    if (v != NULL)
        v->mapped = 0;
    pthread_mutex_unlock(&lock);
    return v != NULL ? Ok : InvalidParameter;
}

EXPORT int RxMgr_MapTxSurface(intptr_t hDesktop, const char *szReceiver, int32_t iWidth, int32_t iHeight)
{
    pthread_mutex_lock(&lock);
    struct view *v = find_view(hDesktop, szReceiver, 1);
    if (v != NULL) {
        v->surface[0] = iWidth;
        v->surface[1] = iHeight;
    }
    pthread_mutex_unlock(&lock);
    return v != NULL ? Ok : InvalidParameter;
}

EXPORT int RxMgr_AddTxView(intptr_t hDesktop, const char *szReceiver, int32_t iLeft, int32_t iTop, int32_t iWidth, int32_t iHeight)
{
    pthread_mutex_lock(&lock);
    struct view *v = find_view(hDesktop, szReceiver, 1);
    if (v != NULL) {
        int view[4] = { iLeft, iTop, iWidth, iHeight };
        memcpy(v->view, view, sizeof view);
    }
    pthread_mutex_unlock(&lock);
    return v != NULL ? Ok : InvalidParameter;
}

EXPORT int RxMgr_SelectDesktop(intptr_t hDesktop)
{
    if (hDesktop == 0)
        return InvalidParameter;
    pthread_mutex_lock(&lock);
    st.selected_desktop = hDesktop;
    pthread_mutex_unlock(&lock);
    return Ok;
}
