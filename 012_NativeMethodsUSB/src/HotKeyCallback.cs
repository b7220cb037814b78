/*
 * Declares the cdecl callback type passed as cbManager to RxMgr_StartServer. It receives an
 * RxMgrEvent and a parameter string.
 */
using System.Runtime.InteropServices;
using NativeMethods.USB.Hotkeys;

namespace NativeMethods.USB
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void RxMgrCallback(RxMgrEvent eEvent, [MarshalAs(UnmanagedType.LPStr)] string szParams);
}
