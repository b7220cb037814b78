/*
 * Extends the saved USB receiver settings record with each device's status, keyed by string ID.
 */
using System.Collections.Generic;

namespace AppService.USB
{
    internal record UsbReceiverData : UsbReceiverSavedSettingsData
    {
        public Dictionary<string, UsbDeviceStatus> DeviceStatusById { get; init; } = new();
    }
}
