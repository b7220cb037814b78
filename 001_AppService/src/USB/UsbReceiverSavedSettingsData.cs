/*
 * Holds a receiver's saved USB settings: a rule for each device family and per-device settings
 * keyed by string identifier. A new instance starts with the default family rules and no device
 * entries; an object initializer's init values replace either dictionary after the constructor
 * runs.
 */
using System.Collections.Generic;

namespace AppService.USB
{
    internal record UsbReceiverSavedSettingsData
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new dictionary; mouse and keyboard get
        /// FollowFocusAndOsd, every other listed family FollowFocus.
        /// </summary>
        public static Dictionary<UsbFamilyId, UsbRule> DefaultRulesByFamilyId
            => new Dictionary<UsbFamilyId, UsbRule>()
            {
                [UsbFamilyId.MouseAndKeyboard] = UsbRule.FollowFocusAndOsd,
                [UsbFamilyId.Storage] = UsbRule.FollowFocus,
                [UsbFamilyId.Audio] = UsbRule.FollowFocus,
                [UsbFamilyId.TabletAndTouchscreen] = UsbRule.FollowFocus,
                [UsbFamilyId.Others] = UsbRule.FollowFocus,
            };

        readonly Dictionary<UsbFamilyId, UsbRule> _rulesByFamilyId;
        public Dictionary<UsbFamilyId, UsbRule> RulesByFamilyId
        {
            get { return _rulesByFamilyId; }
            init { _rulesByFamilyId = value; }
        }

        readonly Dictionary<string, UsbDeviceSettings> _deviceSettingsById;
        public Dictionary<string, UsbDeviceSettings> DeviceSettingsById
        {
            get { return _deviceSettingsById; }
            init { _deviceSettingsById = value; }
        }

        public UsbReceiverSavedSettingsData()
        {
            RulesByFamilyId = new Dictionary<UsbFamilyId, UsbRule>(DefaultRulesByFamilyId);
            DeviceSettingsById = new Dictionary<string, UsbDeviceSettings>();
        }
    }
}
