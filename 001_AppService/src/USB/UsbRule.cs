/*
 * Lists the rules a USB device family can follow; SignalR clients see the type under a public
 * name.
 */
using SignalR.Attributes;

namespace AppService.USB
{
    [SignalRPublicName("internal.settings.usb.familyrule")]
    public enum UsbRule
    {
        FollowFocus = 1,
        FollowFocusAndOsd = 2,
        LockedToTx = 3,
        Block = 4,
    }
}
