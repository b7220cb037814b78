/*
 * The type RxMgr_GetState returns. No member has the value 4, so a 4 converts without a name.
 */
namespace NativeMethods.USB
{
    public enum RxMgrState
    {
        NotPresent = 0,
        Unbound = 1,
        Bound = 2,
        Captured = 3,
        USBStream = 5,
        Error = 6,
    }
}
