/*
 * Declares the cdecl callback type passed as cbAccept to RxMgr_StartServer. Native code hands it a
 * serial string and gets a UsbMgrCode back.
 */
using System.Runtime.InteropServices;
using NativeMethods.USB.Hotkeys;

namespace NativeMethods.USB
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate UsbMgrCode RxAcceptCallback([MarshalAs(UnmanagedType.LPStr)] string szSerialNumber);
}
