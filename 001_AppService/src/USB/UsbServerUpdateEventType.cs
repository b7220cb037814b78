/*
 * Lists kinds of USB server update events. Unknown is zero, the default of an unset value.
 */
namespace AppService.USB
{
    public enum UsbServerUpdateEventType
    {
        Unknown = 0,
        Added = 1,
        Connected = 2,
        Selected = 3,
        Unselected = 4,
        Disconnected = 5,
        Removed = 6,
    }
}
