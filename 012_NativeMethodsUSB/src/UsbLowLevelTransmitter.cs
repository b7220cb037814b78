/*
 * Presents the native transmitter-side USB manager as an IUsbLowLevelTransmitter instance. Each
 * member forwards its arguments unchanged to the IpmxUsb member of the same name, and the class
 * keeps no state of its own. TxMgr_Connect takes the server as an IP string, and TxMgr_Disconnect
 * takes it as a string too.
 */
namespace NativeMethods.USB;

/// <summary>
/// IUsbLowLevelTransmitter over the native transmitter-side manager (IpmxUsb, TxMgr_* in
/// libIPMXUSBReceiver.so). Callers keep the callback given to TxMgr_StartReceiver referenced until
/// TxMgr_StopReceiver.
/// </summary>
public class UsbLowLevelTransmitter : IUsbLowLevelTransmitter
{
    public uint TXMGR_BUILD => IpmxUsb.TXMGR_BUILD;

    public int TxMgr_BuildNumber() => IpmxUsb.TxMgr_BuildNumber();

    /// <summary>
    /// aucPSK and aucKeyGen go by ref as ByteArray16, so this layer copies neither; uiUV and
    /// uiKeyVersion go by value.
    /// </summary>
    public void TxMgr_SenderInfo(string szSenderID, uint uiServerPort, ref ByteArray16 aucPSK, ref ByteArray16 aucKeyGen, ulong uiUV, uint uiKeyVersion)
        => IpmxUsb.TxMgr_SenderInfo(szSenderID, uiServerPort, ref aucPSK, ref aucKeyGen, uiUV, uiKeyVersion);

    public UsbMgrCode TxMgr_StartReceiver(string szInterfaceName, uint uiServerPort, string szReceiverSerial, TxMgrCallback cbManager, bool enableMPTCP)
        => IpmxUsb.TxMgr_StartReceiver(szInterfaceName, uiServerPort, szReceiverSerial, cbManager, enableMPTCP);

    public void TxMgr_StopReceiver() => IpmxUsb.TxMgr_StopReceiver();

    public UsbMgrCode TxMgr_Connect(string szIP, uint uiHeartBeatCode) => IpmxUsb.TxMgr_Connect(szIP, uiHeartBeatCode);

    public void TxMgr_Disconnect(string szRxServer) => IpmxUsb.TxMgr_Disconnect(szRxServer);

    public void TxMgr_CaptureAndForwardHIDDevices() => IpmxUsb.TxMgr_CaptureAndForwardHIDDevices();

    public void TxMgr_ReleaseHIDDevices() => IpmxUsb.TxMgr_ReleaseHIDDevices();
}
