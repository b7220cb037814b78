using System;
using System.Runtime.InteropServices;
using System.Text;
using NativeMethods.USB.Hotkeys;
using NativeMethods.USB.Hotkeys.Extensions;

namespace NativeMethods.USB;
#region Defines

#pragma warning disable IDE1006 // Naming Styles
/// <summary>
/// Managed view of the receiver-side native manager. The inline comments give the native type of
/// each parameter and return value, and callers must respect them, e.g. sizing buffers.
/// </summary>
public interface IUsbLowLevelReceiver
{
    uint RXMGR_BUILD { get; }

    uint RECEIVER_SERIAL_SIZE { get; }

    uint BUSID_SIZE { get; }

    /// <summary>
    /// Returns a signed int although the native type is unsigned; build numbers at or above 2^31
    /// would read as negative.
    /// </summary>
    int /* uint */ RxMgr_BuildNumber();

    UsbMgrCode /* HRESULT */ RxMgr_StartServer(
        string  /* const char* */ szInterfaceName,
        uint /* uint32_t*/         uiServerPort,
        string /* const char* */  szSerial,
        RxMgrCallback /* RxMgrCallback* */  cbManager,
        RxAcceptCallback /* RxAcceptCallback* */  cbAccept,
        ref ByteArray16 /* uint8_t[16] */  aucPSK,
        bool /* BOOL*/ enableMPTCP
    );

    void /* void */ RxMgr_StopServer();

    UsbMgrCode /* HRESULT */ RxMgr_GetEncryptionKey(
        ref ByteArray16 /* uint8_t[16] */  aucKeyGenerator,
        out ulong /* uint64_t* */  puiIV,
        out uint /* uint32_t* */  puiKeyVersion
    );

    UsbMgrCode /* HRESULT */ RxMgr_SelectReceiver(
        string  /* const char* */  szReceiver
    );

    UsbMgrCode /* HRESULT */ RxMgr_EnableOSD();

    UsbMgrCode /* HRESULT */ RxMgr_DisableOSD();

    int /* BOOL */ RxMgr_IsOSD();

    /// <summary>
    /// Pass the buffer capacity in puiSerialSize; on return it holds the number of characters
    /// actually written.
    /// </summary>
    UsbMgrCode /* HRESULT */ RxMgr_GetDeviceInfo(
        string  /* const char* */ szBusID,
        out uint /* uint32_t* */  puiDeviceID,
        out uint /* uint32_t* */  puiClass,
        ref uint /* uint32_t* */  puiSerialSize,            // In: Size of szSerial, out: number of characters written
        StringBuilder /* char* */  szDevSerial                 // Must be RECEIVER_SERIAL_SIZE in size when calling
    );

    uint /* uint32_t */ RxMgr_GetVendorName(
        string /* const char* */ szBusID,
        uint /* const uint32_t */ uiSize,
        StringBuilder /* char* */ szVendor
    );

    uint /* uint32_t */ RxMgr_GetProductName(
        string /* const char* */ szBusID,
        uint /* const uint32_t */ uiSize,
        StringBuilder /* char* */ szProduct
    );

    RxMgrState /* RxMgrState */ RxMgr_GetState(
        string  /* const char* */  szBusID,
        StringBuilder /* char* */   szReceiver
    );

    UsbMgrCode /* HRESULT */ RxMgr_SetClassRules(
        ref RxMgrUsbRuleByClassArray /* RxMgrUsbRuleByClassArray* */ aeUsbRule
    );

    UsbMgrCode /* HRESULT */ RxMgr_GetClassRules(
        ref RxMgrUsbRuleByClassArray /* RxMgrUsbRuleByClassArray* */ aeUsbRule
    );

    UsbMgrCode /* HRESULT */ RxMgr_SetDeviceRule(
        uint  /* uint32_t */  uiDeviceID,
        string  /* const char* */  szDevSerial,
        RxMgrUsbRule /* RxMgrUsbRule */  eRule,
        string  /* const char* */   szReceiver
    );

    UsbMgrCode /* HRESULT */ RxMgr_SetBusRule(
        string  /* const char* */  szBusID,
        RxMgrUsbRule /* RxMgrUsbRule */  eRule,
        string  /* const char* */   szReceiver
    );

    UsbMgrCode /* HRESULT */ RxMgr_GetDeviceRuleAtIndex(
        uint  /* uint32_t */  uiIndex,
        StringBuilder /* char* */  szBusID,
        ref uint /* uint32_t* */  puiDeviceID,
        ref uint /* uint32_t* */  puiSerialSize,            // In: size of szDevSerial, Out: amount of characters written
        StringBuilder /* char* */  szDevSerial,                // Used RxMgr_GetDeviceInfo to retrieve an actionable device looking for index. Must be RECEIVER_SERIAL_SIZE big when calling
        ref RxMgrUsbRule /* RxMgrUsbRule* */  eRule,
        StringBuilder /* char* */  szReceiver
    );

    UsbMgrCode /* HRESULT */ RxMgr_GetDeviceRule(
        uint  /* uint32_t */  puiDeviceID,
        string  /* const char* */  szDevSerial,
        ref RxMgrUsbRule /* RxMgrUsbRule */  eRule,
        StringBuilder /* char* */  szReceiver
    );

    UsbMgrCode /* HRESULT */ RxMgr_GetBusRule(
        string  /* const char* */  szBusID,
        ref RxMgrUsbRule /* RxMgrUsbRule */  eRule,
        StringBuilder /* char* */  szReceiver,
        ref RxMgrRuleType /* RxMgrRuleType */  peRuleType
    );

    /// <summary>
    /// uiSize is passed separately from the array and is expected to match its length; values are
    /// the packed codes produced by ToNative.
    /// </summary>
    UsbMgrCode /* HRESULT */ RxMgr_SetHotkeys(
        uint[] /* uint32_t[] */  puiHotKeys,
        uint /* uint32_t */  uiSize
    );

    void /* void */ RxMgr_DefaultMode();

    void /* void */ RxMgr_AggregateMode(
        RxMgrHideCursor /* RxMgrHideCursor */  eHideCursor
    );

    /// <summary>
    /// The returned desktop handle is passed to the map, view and select calls and must be released
    /// with RxMgr_DestroyDesktop.
    /// </summary>
    UsbMgrCode /* HRESULT */ RxMgr_CreateDesktop(
        out nint /* intptr_t* */  phDesktop
    );

    void /* void */ RxMgr_DestroyDesktop(
        nint /* intptr_t */  phDesktop
    );

    /// <summary>
    /// The region is given in doubles, while the surface and view calls take whole-pixel ints.
    /// </summary>
    UsbMgrCode /* HRESULT */ RxMgr_MapTxRegion(
        nint /* intptr_t */  phDesktop,
        string  /* const char* */  szReceiver,
        double  /* double */  fLeft,
        double  /* double */  fTop,
        double  /* double */  fWidth,
        double  /* double */  fHeight
    );

    UsbMgrCode /* HRESULT */ RxMgr_UnmapTxRegion(
        nint /* intptr_t */  phDesktop,
        string  /* const char* */  szReceiver
    );

    UsbMgrCode /* HRESULT */ RxMgr_MapTxSurface(
        nint /* intptr_t */  phDesktop,
        string  /* const char* */  szReceiver,
        int  /* int32_t */  iWidth,
        int  /* int32_t */  iHeight
    );

    UsbMgrCode /* HRESULT */ RxMgr_AddTxView(
        nint /* intptr_t */  phDesktop,
        string  /* const char* */  szReceiver,
        int  /* int32_t */  iLeft,
        int  /* int32_t */  iTop,
        int  /* int32_t */  iWidth,
        int  /* int32_t */  iHeight
    );

    UsbMgrCode /* HRESULT */ RxMgr_SelectDesktop(
        nint /* intptr_t */  phDesktop
    );
}

/// <summary>
/// Managed view of the transmitter-side native manager, which connects to a receiver and forwards
/// captured HID devices to it.
/// </summary>
public interface IUsbLowLevelTransmitter
{
    uint TXMGR_BUILD { get; }

    int /* uint32_t */ TxMgr_BuildNumber();

    /// <summary>
    /// Key material passed here is the same 16-byte form used by the receiver's key and encryption
    /// calls.
    /// </summary>
    void /* void */ TxMgr_SenderInfo(
        string  /* const char* */  szSenderID,
        uint /* uint32_t */  uiServerPort,
        ref ByteArray16 /* uint8_t[16] */  aucPSK,
        ref ByteArray16 /* uint8_t[16] */  aucKeyGen,
        ulong /* uint64_t */  uiUV,
        uint /* uint32_t */  uiKeyVersion
    );

    UsbMgrCode /* HRESULT */ TxMgr_StartReceiver(
        string  /* const char* */  szInterfaceName,
        uint /* uint32_t */  uiServerPort,
        string  /* const char* */  szReceiverSerial,
        TxMgrCallback /* TxMgrCallback */  cbManager,
        bool /* BOOL */ enableMPTCP
    );

    void /* void */ TxMgr_StopReceiver();

    UsbMgrCode /* HRESULT */ TxMgr_Connect(
        string  /* const char* */  szIP,
        uint /* uint32_t */  uiHeartBeatCode
    );

    void /* void */ TxMgr_Disconnect(
        string  /* const char* */  szRxServer
    );

    /// <summary>
    /// Capture and release are a pair; each capture is expected to be followed by ReleaseHIDDevices
    /// so the local devices are given back.
    /// </summary>
    void /* void */ TxMgr_CaptureAndForwardHIDDevices();

    void /* void */ TxMgr_ReleaseHIDDevices();
}

#pragma warning restore IDE1006 // Naming Styles
#endregion
