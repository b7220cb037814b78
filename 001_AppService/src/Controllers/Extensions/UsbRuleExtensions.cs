/*
 * Converts USB routing rules across three layers: the DTO rule, the internal USB rule and the
 * native RxMgrUsbRule. DTO and internal rules map one to one over four members. The native enum is
 * wider, so ToManaged folds it into the four internal rules. ToNative expands them back and uses
 * the device's USB class to choose between two native forms.
 */
using System;

using NativeMethods.USB;

namespace AppService.Controllers.Extensions
{
    public static class UsbRuleExtensions
    {
        public static UsbRule ToDTO(this USB.UsbRule rule)
        {
            // A value outside the four named rules throws NotImplementedException instead of
            // getting a default, so a new internal rule must be added here and in ToInternal.
            return rule switch
            {
                USB.UsbRule.FollowFocus => UsbRule.FollowFocus,
                USB.UsbRule.FollowFocusAndOsd => UsbRule.FollowFocusAndOsd,
                USB.UsbRule.LockedToTx => UsbRule.LockedToTx,
                USB.UsbRule.Block => UsbRule.Block,
                _ => throw new NotImplementedException(),
            };
        }

        public static USB.UsbRule ToInternal(this UsbRule rule)
        {
            return rule switch
            {
                UsbRule.FollowFocus => USB.UsbRule.FollowFocus,
                UsbRule.FollowFocusAndOsd => USB.UsbRule.FollowFocusAndOsd,
                UsbRule.LockedToTx => USB.UsbRule.LockedToTx,
                UsbRule.Block => USB.UsbRule.Block,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Several native rules collapse into one managed rule, so converting back with ToNative
        /// does not always give the starting value. For example, None becomes Block, which becomes
        /// Unbind.
        /// </summary>
        public static USB.UsbRule ToManaged(this RxMgrUsbRule rule)
        {
            // Unmatched native values fall back to Block. As a round trip example, Capture becomes
            // LockedToTx, and ToNative turns that into Bind.
            return rule switch
            {
                RxMgrUsbRule.None => USB.UsbRule.Block,
                RxMgrUsbRule.Unbind => USB.UsbRule.Block,
                RxMgrUsbRule.USBStream => USB.UsbRule.Block,
                RxMgrUsbRule.FollowOSD => USB.UsbRule.FollowFocusAndOsd,
                RxMgrUsbRule.Follow => USB.UsbRule.FollowFocus,
                RxMgrUsbRule.FirstSelect => USB.UsbRule.FollowFocusAndOsd,
                RxMgrUsbRule.Capture => USB.UsbRule.LockedToTx,
                RxMgrUsbRule.OnConnect => USB.UsbRule.LockedToTx,
                RxMgrUsbRule.Bind => USB.UsbRule.LockedToTx,
                _ => USB.UsbRule.Block,
            };
        }

        /// <summary>
        /// The USB class matters only for FollowFocusAndOsd. Mouse, keyboard and composite devices
        /// get the OSD variant, and other classes get FirstSelect.
        /// </summary>
        public static RxMgrUsbRule ToNative(this USB.UsbRule rule, USB.UsbClassId usbClassId)
        {
            // For example, FirstSelect read through ToManaged becomes FollowFocusAndOsd, and for a
            // Mouse device ToNative then returns FollowOSD, not FirstSelect. Unknown internal
            // rules map to Unbind.
            return rule switch
            {
                USB.UsbRule.FollowFocus => RxMgrUsbRule.Follow,
                USB.UsbRule.FollowFocusAndOsd => usbClassId switch
                {
                    USB.UsbClassId.Mouse => RxMgrUsbRule.FollowOSD,
                    USB.UsbClassId.Keyboard => RxMgrUsbRule.FollowOSD,
                    USB.UsbClassId.Composite => RxMgrUsbRule.FollowOSD,
                    _ => RxMgrUsbRule.FirstSelect,
                },
                USB.UsbRule.LockedToTx => RxMgrUsbRule.Bind,
                USB.UsbRule.Block => RxMgrUsbRule.Unbind,
                _ => RxMgrUsbRule.Unbind,
            };
        }
    }
}
