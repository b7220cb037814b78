using System;

namespace AppService.Controllers.Extensions
{
    /// <summary>
    /// Converts sharing rules between the public, internal and native receiver forms.
    /// </summary>
    public static partial class UsbRuleExtensions
    {
        /// <summary>
        /// Unlike the family mapping, an unlisted value throws instead of falling back.
        /// </summary>
        public static UsbRule ToDTO(this USB.UsbRule rule)
        {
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

    }
}
