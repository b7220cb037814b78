/*
 * Event codes passed to TxMgrCallback, numbered 0 to 9 without gaps, with numbering separate from
 * RxMgrEvent.
 */
namespace NativeMethods.USB
{
    public enum TxMgrEvent
    {
        None = 0,
        ServerRetry = 1,
        ServerAdd = 2,
        ServerRemove = 3,
        ServerConnected = 4,
        ServerDisconnected = 5,
        HostState = 6,
        Error = 7,
        ServerSelected = 8,
        ServerUnselected = 9,
    }
}
