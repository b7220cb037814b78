/*
 * Declares P/Invoke entry points into two native shared libraries: the RxMgr functions bind to
 * libIPMXUSBSender.so and the TxMgr functions bind to libIPMXUSBReceiver.so, each with the cdecl
 * convention. Results come back as UsbMgrCode, RxMgrState, raw integers or nothing. Text crosses
 * as narrow strings, and native code fills StringBuilder buffers for text it returns. The RxMgr
 * side starts a server with two managed callbacks, sets and reads USB rules by class, device and
 * bus, and builds aggregated desktops through an IntPtr handle that RxMgr_CreateDesktop writes
 * out. The key generator, IV and key version that RxMgr_GetEncryptionKey writes out have the same
 * types as the matching inputs of TxMgr_SenderInfo.
 */
using System;
using System.Runtime.InteropServices;

namespace NativeMethods.USB
{
    internal static class IpmxUsb
    {
        /// <summary>
        /// The build constants are both 7 and typed UInt32, while both BuildNumber imports return
        /// int, so comparing a constant with a build number needs a cast.
        /// </summary>
        internal const UInt32 RXMGR_BUILD = 7;
        /// <summary>
        /// Both size constants are 64. For each StringBuilder argument below, native code writes
        /// into a buffer sized from the builder's capacity, so the builder must be created with
        /// enough room before the call.
        /// </summary>
        internal const UInt32 RECEIVER_SERIAL_SIZE = 64;
        internal const UInt32 BUSID_SIZE = 64;
        internal const UInt32 TXMGR_BUILD = 7;

        #region NativeMethods - Rx

        /// <summary>
        /// Returns the Rx library's build number as a plain int, with no separate error code.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern int RxMgr_BuildNumber();

        /// <summary>
        /// Starts the Rx server. cbManager and cbAccept become native function pointers for this
        /// call only, so if the library keeps them, the caller must hold references to both
        /// delegates until RxMgr_StopServer or the collector may free them. aucPSK is passed by
        /// reference, and enableMPTCP is marshalled by default as a 4-byte BOOL, 0 or 1.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_StartServer([MarshalAs(UnmanagedType.LPStr)] string szInterfaceName, UInt32 uiServerPort, [MarshalAs(UnmanagedType.LPStr)] string szSerial, RxMgrCallback cbManager, RxAcceptCallback cbAccept, ref ByteArray16 aucPSK, bool enableMPTCP);

        /// <summary>
        /// Takes no arguments and returns nothing, so this declaration gives no status for the
        /// stop.
        /// </summary>
        [DllImport("libIPMXUSBSender.so")]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void RxMgr_StopServer();

        /// <summary>
        /// puiIV and puiKeyVersion are out parameters that the library fills. aucKeyGenerator is
        /// passed by reference, so the library works on the caller's own buffer.
        /// </summary>
        [DllImport("libIPMXUSBSender.so")]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_GetEncryptionKey(ref ByteArray16 aucKeyGenerator, out UInt64 puiIV, out UInt32 puiKeyVersion);

        /// <summary>
        /// szReceiver goes as a narrow string. With BestFitMapping off, characters that have no
        /// ANSI match are not swapped for look-alike characters.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_SelectReceiver([MarshalAs(UnmanagedType.LPStr)] string szReceiver);

        [DllImport("libIPMXUSBSender.so")]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_EnableOSD();

        [DllImport("libIPMXUSBSender.so")]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_DisableOSD();

        /// <summary>
        /// Returns a raw int rather than a bool, and this declaration does no mapping on it.
        /// </summary>
        [DllImport("libIPMXUSBSender.so")]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern int RxMgr_IsOSD();

        /// <summary>
        /// puiSerialSize is ref, so the caller passes a value in and the library can write one
        /// back. szDevSerial is a StringBuilder buffer that the library fills.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_GetDeviceInfo([MarshalAs(UnmanagedType.LPStr)] string szBusID, out UInt32 puiDeviceID, out UInt32 puiClass, ref UInt32 puiSerialSize, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szDevSerial);

        /// <summary>
        /// Has the same shape as RxMgr_GetProductName: a bus ID goes in, then a size and a
        /// StringBuilder that the library writes into, and a raw UInt32 comes back instead of a
        /// UsbMgrCode.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UInt32 RxMgr_GetVendorName([MarshalAs(UnmanagedType.LPStr)] string szBusID, UInt32 uiSize, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szVendor);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UInt32 RxMgr_GetProductName([MarshalAs(UnmanagedType.LPStr)] string szBusID, UInt32 uiSize, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szProduct);

        /// <summary>
        /// Returns the state directly as an RxMgrState and writes the receiver text into
        /// szReceiver. A native value with no enum member still converts, only without a name; 4 is
        /// an example.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern RxMgrState RxMgr_GetState([MarshalAs(UnmanagedType.LPStr)] string szBusID, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szReceiver);

        /// <summary>
        /// The set and get class-rule calls both pass an RxMgrUsbRuleByClassArray by reference. The
        /// set call sends the caller's array, and the get call lets the library write into it.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_SetClassRules(ref RxMgrUsbRuleByClassArray aeUsbRule);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_GetClassRules(ref RxMgrUsbRuleByClassArray aeUsbRule);

        /// <summary>
        /// Sets a rule for one device chosen by uiDeviceID and serial; RxMgr_SetBusRule does the
        /// same keyed by bus ID. A null string reference is marshalled as a null pointer.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_SetDeviceRule(UInt32 uiDeviceID, [MarshalAs(UnmanagedType.LPStr)] string szDevSerial, RxMgrUsbRule eRule, [MarshalAs(UnmanagedType.LPStr)] string szReceiver);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_SetBusRule([MarshalAs(UnmanagedType.LPStr)] string szBusID, RxMgrUsbRule eRule, [MarshalAs(UnmanagedType.LPStr)] string szReceiver);

        /// <summary>
        /// Reads one stored device rule by position, and the library fills the three StringBuilder
        /// buffers and the ref values. puiDeviceID, puiSerialSize and eRule are ref rather than
        /// out, so whatever the caller puts in them is passed in as well.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_GetDeviceRuleAtIndex(UInt32 uiIndex, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szBusID, ref UInt32 puiDeviceID, ref UInt32 puiSerialSize, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szDevSerial, ref RxMgrUsbRule eRule, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szReceiver);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_GetDeviceRule(UInt32 puiDeviceID, [MarshalAs(UnmanagedType.LPStr)] string szDevSerial, ref RxMgrUsbRule eRule, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szReceiver);

        /// <summary>
        /// Besides the rule and the receiver text, the library writes an RxMgrRuleType into
        /// peRuleType: None, Class, Device or Bus.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_GetBusRule([MarshalAs(UnmanagedType.LPStr)] string szBusID, ref RxMgrUsbRule eRule, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder szReceiver, ref RxMgrRuleType peRuleType);

        /// <summary>
        /// The array is marshalled as a pointer to its first element and its length is not sent
        /// with it, so uiSize carries the count on its own.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_SetHotkeys(UInt32[] puiHotKeys, UInt32 uiSize);

        #endregion

        #region NativeMethods - Desktop Aggregation

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void RxMgr_DefaultMode();

        /// <summary>
        /// eHideCursor selects one of the RxMgrHideCursor positions; RxMgr_DefaultMode takes no
        /// argument.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void RxMgr_AggregateMode(RxMgrHideCursor eHideCursor);

        /// <summary>
        /// Writes a new desktop handle into phDesktop. The handle is a bare IntPtr with no
        /// SafeHandle wrapper, so nothing frees it automatically; it must be passed to
        /// RxMgr_DestroyDesktop. The map, unmap, add and select calls below take it as their first
        /// argument.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_CreateDesktop(out IntPtr phDesktop);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void RxMgr_DestroyDesktop(IntPtr phDesktop);

        /// <summary>
        /// Gives a receiver's region as four doubles, while RxMgr_MapTxSurface and RxMgr_AddTxView
        /// take ints. All of these name the receiver by a narrow string.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_MapTxRegion(IntPtr phDesktop, [MarshalAs(UnmanagedType.LPStr)] string szReceiver, double fLeft, double fTop, double fWidth, double fHeight);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_UnmapTxRegion(IntPtr phDesktop, [MarshalAs(UnmanagedType.LPStr)] string szReceiver);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_MapTxSurface(IntPtr phDesktop, [MarshalAs(UnmanagedType.LPStr)] string szReceiver, int iWidth, int iHeight);

        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_AddTxView(IntPtr phDesktop, [MarshalAs(UnmanagedType.LPStr)] string szReceiver, int iLeft, int iTop, int iWidth, int iHeight);

        /// <summary>
        /// Takes the desktop handle alone and returns a UsbMgrCode.
        /// </summary>
        [DllImport("libIPMXUSBSender.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode RxMgr_SelectDesktop(IntPtr phDesktop);

        #endregion

        #region NativeMethods - Tx

        /// <summary>
        /// The Tx imports below load libIPMXUSBReceiver.so, a different library from the RxMgr
        /// imports, so each library must be found at run time on its own.
        /// </summary>
        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern int TxMgr_BuildNumber();

        /// <summary>
        /// Returns nothing. The two ByteArray16 arguments are passed by reference, while the UInt64
        /// and UInt32 values are passed by value.
        /// </summary>
        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void TxMgr_SenderInfo([MarshalAs(UnmanagedType.LPStr)] string szSenderID, UInt32 uiServerPort, ref ByteArray16 aucPSK, ref ByteArray16 aucKeyGen, UInt64 uiUV, UInt32 uiKeyVersion);

        /// <summary>
        /// The same callback rule as RxMgr_StartServer applies: cbManager must stay referenced for
        /// as long as the library may call it, up to TxMgr_StopReceiver. enableMPTCP is again a
        /// 4-byte BOOL.
        /// </summary>
        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode TxMgr_StartReceiver([MarshalAs(UnmanagedType.LPStr)] string szInterfaceName, UInt32 uiServerPort, [MarshalAs(UnmanagedType.LPStr)] string szReceiverSerial, TxMgrCallback cbManager, bool enableMPTCP);

        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void TxMgr_StopReceiver();

        /// <summary>
        /// szIP goes as a narrow string, with uiHeartBeatCode passed beside it. TxMgr_Disconnect
        /// takes a server string and returns nothing.
        /// </summary>
        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern UsbMgrCode TxMgr_Connect([MarshalAs(UnmanagedType.LPStr)] string szIP, UInt32 uiHeartBeatCode);

        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void TxMgr_Disconnect([MarshalAs(UnmanagedType.LPStr)] string szRxServer);

        /// <summary>
        /// TxMgr_CaptureAndForwardHIDDevices and TxMgr_ReleaseHIDDevices both take no arguments and
        /// return nothing.
        /// </summary>
        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void TxMgr_CaptureAndForwardHIDDevices();

        [DllImport("libIPMXUSBReceiver.so", CharSet = CharSet.Ansi, BestFitMapping = false)]
        [UnmanagedCallConv(CallConvs = new[] { typeof(System.Runtime.CompilerServices.CallConvCdecl) })]
        internal static extern void TxMgr_ReleaseHIDDevices();

        #endregion
    }
}
