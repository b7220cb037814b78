/*
 * Presents the native receiver-side USB manager as an IUsbLowLevelReceiver instance: every member
 * forwards its arguments unchanged to the IpmxUsb member of the same name and returns its result.
 * The class holds no fields, so any state and any call order live in the native library. The nint
 * from RxMgr_CreateDesktop is the handle that the map, view, select and destroy calls take.
 * System.Text is imported for the StringBuilder buffers that the native side fills.
 */
using System.Text;

namespace NativeMethods.USB;

/// <summary>
/// IUsbLowLevelReceiver over the native receiver-side manager (IpmxUsb, RxMgr_* in
/// libIPMXUSBSender.so). Callers keep the callbacks given to RxMgr_StartServer referenced until
/// RxMgr_StopServer.
/// </summary>
public class UsbLowLevelReceiver : IUsbLowLevelReceiver
{
    /// <summary>
    /// Each access reads the IpmxUsb value again; nothing is cached here.
    /// </summary>
    public uint RXMGR_BUILD => IpmxUsb.RXMGR_BUILD;

    public uint RECEIVER_SERIAL_SIZE => IpmxUsb.RECEIVER_SERIAL_SIZE;

    public uint BUSID_SIZE => IpmxUsb.BUSID_SIZE;

    public int RxMgr_BuildNumber() => IpmxUsb.RxMgr_BuildNumber();

    /// <summary>
    /// aucPSK goes by ref and both delegates pass straight through; since this class stores no
    /// reference to them, only the caller's own references keep the delegates alive.
    /// </summary>
    public UsbMgrCode RxMgr_StartServer(string szInterfaceName, uint uiServerPort, string szSerial, RxMgrCallback cbManager, RxAcceptCallback cbAccept, ref ByteArray16 aucPSK, bool enableMPTCP)
        => IpmxUsb.RxMgr_StartServer(szInterfaceName, uiServerPort, szSerial, cbManager, cbAccept, ref aucPSK, enableMPTCP);

    public void RxMgr_StopServer() => IpmxUsb.RxMgr_StopServer();

    /// <summary>
    /// The key generator goes by ref, while the IV and key version only come back, through out
    /// parameters that need no starting value from the caller.
    /// </summary>
    public UsbMgrCode RxMgr_GetEncryptionKey(ref ByteArray16 aucKeyGenerator, out ulong puiIV, out uint puiKeyVersion)
        => IpmxUsb.RxMgr_GetEncryptionKey(ref aucKeyGenerator, out puiIV, out puiKeyVersion);

    public UsbMgrCode RxMgr_SelectReceiver(string szReceiver) => IpmxUsb.RxMgr_SelectReceiver(szReceiver);

    public UsbMgrCode RxMgr_EnableOSD() => IpmxUsb.RxMgr_EnableOSD();

    public UsbMgrCode RxMgr_DisableOSD() => IpmxUsb.RxMgr_DisableOSD();

    public int RxMgr_IsOSD() => IpmxUsb.RxMgr_IsOSD();

    /// <summary>
    /// puiSerialSize is ref, so the caller's value goes in and the native side's value comes back,
    /// while szDevSerial is the StringBuilder that gets filled.
    /// </summary>
    public UsbMgrCode RxMgr_GetDeviceInfo(string szBusID, out uint puiDeviceID, out uint puiClass, ref uint puiSerialSize, StringBuilder szDevSerial)
        => IpmxUsb.RxMgr_GetDeviceInfo(szBusID, out puiDeviceID, out puiClass, ref puiSerialSize, szDevSerial);

    /// <summary>
    /// Here the buffer size goes in by value and the result is a plain uint, not a UsbMgrCode.
    /// </summary>
    public uint RxMgr_GetVendorName(string szBusID, uint uiSize, StringBuilder szVendor) => IpmxUsb.RxMgr_GetVendorName(szBusID, uiSize, szVendor);

    public uint RxMgr_GetProductName(string szBusID, uint uiSize, StringBuilder szProduct) => IpmxUsb.RxMgr_GetProductName(szBusID, uiSize, szProduct);

    public RxMgrState RxMgr_GetState(string szBusID, StringBuilder szReceiver) => IpmxUsb.RxMgr_GetState(szBusID, szReceiver);

    /// <summary>
    /// The whole per-class array is passed by ref, so Set sends the caller's array as it stands and
    /// Get fills it in place.
    /// </summary>
    public UsbMgrCode RxMgr_SetClassRules(ref RxMgrUsbRuleByClassArray aeUsbRule) => IpmxUsb.RxMgr_SetClassRules(ref aeUsbRule);

    public UsbMgrCode RxMgr_GetClassRules(ref RxMgrUsbRuleByClassArray aeUsbRule) => IpmxUsb.RxMgr_GetClassRules(ref aeUsbRule);

    public UsbMgrCode RxMgr_SetDeviceRule(uint uiDeviceID, string szDevSerial, RxMgrUsbRule eRule, string szReceiver)
        => IpmxUsb.RxMgr_SetDeviceRule(uiDeviceID, szDevSerial, eRule, szReceiver);

    public UsbMgrCode RxMgr_SetBusRule(string szBusID, RxMgrUsbRule eRule, string szReceiver) => IpmxUsb.RxMgr_SetBusRule(szBusID, eRule, szReceiver);

    /// <summary>
    /// Reads the rule stored at uiIndex into the caller's builders and ref values; puiSerialSize
    /// goes in and out as in RxMgr_GetDeviceInfo.
    /// </summary>
    public UsbMgrCode RxMgr_GetDeviceRuleAtIndex(uint uiIndex, StringBuilder szBusID, ref uint puiDeviceID, ref uint puiSerialSize, StringBuilder szDevSerial, ref RxMgrUsbRule eRule, StringBuilder szReceiver)
        => IpmxUsb.RxMgr_GetDeviceRuleAtIndex(uiIndex, szBusID, ref puiDeviceID, ref puiSerialSize, szDevSerial, ref eRule, szReceiver);

    public UsbMgrCode RxMgr_GetDeviceRule(uint puiDeviceID, string szDevSerial, ref RxMgrUsbRule eRule, StringBuilder szReceiver)
        => IpmxUsb.RxMgr_GetDeviceRule(puiDeviceID, szDevSerial, ref eRule, szReceiver);

    /// <summary>
    /// Unlike RxMgr_GetDeviceRule, this also writes an RxMgrRuleType through peRuleType.
    /// </summary>
    public UsbMgrCode RxMgr_GetBusRule(string szBusID, ref RxMgrUsbRule eRule, StringBuilder szReceiver, ref RxMgrRuleType peRuleType)
        => IpmxUsb.RxMgr_GetBusRule(szBusID, ref eRule, szReceiver, ref peRuleType);

    /// <summary>
    /// uiSize is passed as given, separate from puiHotKeys.Length.
    /// </summary>
    public UsbMgrCode RxMgr_SetHotkeys(uint[] puiHotKeys, uint uiSize) => IpmxUsb.RxMgr_SetHotkeys(puiHotKeys, uiSize);

    public void RxMgr_DefaultMode() => IpmxUsb.RxMgr_DefaultMode();

    public void RxMgr_AggregateMode(RxMgrHideCursor eHideCursor) => IpmxUsb.RxMgr_AggregateMode(eHideCursor);

    public UsbMgrCode RxMgr_CreateDesktop(out nint phDesktop) => IpmxUsb.RxMgr_CreateDesktop(out phDesktop);

    public void RxMgr_DestroyDesktop(nint phDesktop) => IpmxUsb.RxMgr_DestroyDesktop(phDesktop);

    /// <summary>
    /// Region coordinates are doubles here, while RxMgr_MapTxSurface and RxMgr_AddTxView take int
    /// sizes and positions.
    /// </summary>
    public UsbMgrCode RxMgr_MapTxRegion(nint phDesktop, string szReceiver, double fLeft, double fTop, double fWidth, double fHeight)
        => IpmxUsb.RxMgr_MapTxRegion(phDesktop, szReceiver, fLeft, fTop, fWidth, fHeight);

    public UsbMgrCode RxMgr_UnmapTxRegion(nint phDesktop, string szReceiver) => IpmxUsb.RxMgr_UnmapTxRegion(phDesktop, szReceiver);

    public UsbMgrCode RxMgr_MapTxSurface(nint phDesktop, string szReceiver, int iWidth, int iHeight)
        => IpmxUsb.RxMgr_MapTxSurface(phDesktop, szReceiver, iWidth, iHeight);

    public UsbMgrCode RxMgr_AddTxView(nint phDesktop, string szReceiver, int iLeft, int iTop, int iWidth, int iHeight)
        => IpmxUsb.RxMgr_AddTxView(phDesktop, szReceiver, iLeft, iTop, iWidth, iHeight);

    public UsbMgrCode RxMgr_SelectDesktop(nint phDesktop) => IpmxUsb.RxMgr_SelectDesktop(phDesktop);
}
