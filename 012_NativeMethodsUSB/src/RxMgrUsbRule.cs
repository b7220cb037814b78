/*
 * Rule values set and read by the device and bus rule calls. No member has the value 4.
 */
namespace NativeMethods.USB
{
    public enum RxMgrUsbRule
    {
        None = 0,
        Bind = 1,
        Unbind = 2,
        Capture = 3,
        Follow = 5,
        FollowOSD = 6,
        USBStream = 7,
        OnConnect = 8,
        FirstSelect = 9,
    }
}
