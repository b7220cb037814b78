/*
 * Declares the cdecl callback type given to TxMgr_StartReceiver. It receives a TxMgrEvent and a
 * narrow parameter string.
 */
using System.Runtime.InteropServices;

namespace NativeMethods.USB
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TxMgrCallback(TxMgrEvent eEvent, [MarshalAs(UnmanagedType.LPStr)] string szParams);
}
