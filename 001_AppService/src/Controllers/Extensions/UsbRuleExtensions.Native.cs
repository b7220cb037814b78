using NativeMethods.USB;

// Kept out of the build (README): these map to receiver rules named Rx_Allow_*, Rx_Follow_* and
// Rx_Lock_*, which NativeMethods.USB.RxMgrUsbRule does not have; nothing calls them.
namespace AppService.Controllers.Extensions
{
    public static partial class UsbRuleExtensions
    {
        /// <summary>
        /// Several native rules collapse into one managed rule, so converting back with ToNative
        /// does not always give the starting value. For example, Rx_Allow_None becomes Block, which
        /// becomes Rx_Allow_Encrypted.
        /// </summary>
        public static USB.UsbRule ToManaged(this RxMgrUsbRule rule)
        {
            return rule switch
            {
                RxMgrUsbRule.Rx_Allow_None => USB.UsbRule.Block,
                RxMgrUsbRule.Rx_Allow_Encrypted => USB.UsbRule.Block,
                RxMgrUsbRule.Rx_Allow_Unencrypted => USB.UsbRule.Block,
                RxMgrUsbRule.Rx_Follow_Focused_Ctrl_and_OSD => USB.UsbRule.FollowFocusAndOsd,
                RxMgrUsbRule.Rx_Follow_Focused => USB.UsbRule.FollowFocus,
                RxMgrUsbRule.Rx_Follow_Focused_Ctrl => USB.UsbRule.FollowFocusAndOsd,
                RxMgrUsbRule.Rx_Lock_Rx_Ctrl => USB.UsbRule.LockedToTx,
                RxMgrUsbRule.Rx_Lock_Rx_Ctrl_and_OSD => USB.UsbRule.LockedToTx,
                RxMgrUsbRule.Rx_Lock_Tx_Ctrl => USB.UsbRule.LockedToTx,
                _ => USB.UsbRule.Block,
            };
        }

        /// <summary>
        /// The USB class matters only for FollowFocusAndOsd. Mouse, keyboard and composite devices
        /// get the OSD variant, and other classes get Rx_Follow_Focused_Ctrl.
        /// </summary>
        public static RxMgrUsbRule ToNative(this USB.UsbRule rule, USB.UsbClassId usbClassId)
        {
            return rule switch
            {
                USB.UsbRule.FollowFocus => RxMgrUsbRule.Rx_Follow_Focused,
                USB.UsbRule.FollowFocusAndOsd => usbClassId switch
                {
                    USB.UsbClassId.Mouse => RxMgrUsbRule.Rx_Follow_Focused_Ctrl_and_OSD,
                    USB.UsbClassId.Keyboard => RxMgrUsbRule.Rx_Follow_Focused_Ctrl_and_OSD,
                    USB.UsbClassId.Composite => RxMgrUsbRule.Rx_Follow_Focused_Ctrl_and_OSD,
                    _ => RxMgrUsbRule.Rx_Follow_Focused_Ctrl,
                },
                USB.UsbRule.LockedToTx => RxMgrUsbRule.Rx_Lock_Tx_Ctrl,
                USB.UsbRule.Block => RxMgrUsbRule.Rx_Allow_Encrypted,
                _ => RxMgrUsbRule.Rx_Allow_Encrypted,
            };
        }
    }
}
