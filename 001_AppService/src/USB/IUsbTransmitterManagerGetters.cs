using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
/// Interface for getting USB Transmitter Manager information.
/// </summary>
public interface IUsbTransmitterManagerGetters
{
    /// <summary>
    /// Governs what happens when another receiver requests a connection.
    /// </summary>
    SharingMode ConnectionSharingMode { get; }

    /// <summary>
    /// Whether the transmitter's local HID devices are enabled.
    /// </summary>
    bool IsHostHidEnabled { get; }
}
