/*
 * Event arguments for USB client changes, keyed by serial number, and for USB device changes,
 * keyed by bus id with an optional device status.
 */
using ConvertIP.Types;
using InternalTypes.Device;

namespace AppService.USB;

public class UsbClientChangedEventArgs : EventArgs
{
    public required UsbClientChangedEventType EventType { get; init; }

    public required string SerialNumber { get; init; }
}

public class UsbDeviceChangedEventArgs : EventArgs
{
    public required UsbDeviceChangedEventType EventType { get; init; }

    public required string BusId { get; init; }

    public UsbDeviceStatus? UsbDeviceStatus { get; init; }
}
