using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
/// The public interface of the UsbTransmitterProvider. This interface is used to perform various USB 
/// Transmitter actions.
/// </summary>
public interface IUsbTransmitterProvider : IUsbProvider
{
    /// <summary>
    /// Raised when the USB server state changes.
    /// </summary>
    event EventHandler<UsbServerUpdateEventArgs>? UsbServerUpdated;

    /// <summary>
    /// Public method to setup device for transmission.
    /// </summary>
    OperationOutcome SetupForTransmission(string receiverUuid, string receiverIpAddress, UsbEncryptionData encryptionData);

    /// <summary>
    /// Connects to a specific receiver device by number.
    /// </summary>
    /// <param name="receiverUuid"> The UUID of the receiver to connect to. </param>
    /// <param name="receiverIpAddress"> The IP address of the receiver to connect to. </param>
    OperationOutcome Connect(string receiverUuid, string receiverIpAddress);

    /// <summary>
    /// Disconnects from a specific receiver device by number.
    /// </summary>
    /// <param name="receiverUuid">The UUID of the receiver to disconnect from.</param>
    /// <param name="receiverIpAddress">The IP Address of the receiver to disconnect from.</param>
    OperationOutcome Disconnect(string receiverUuid, string receiverIpAddress);

    /// <summary>
    /// Public method to enable local HID devices.
    /// </summary>
    OperationOutcome EnableLocalHidDevices();

    /// <summary>
    /// Public method to disable local HID devices.
    /// </summary>
    OperationOutcome DisableLocalHidDevices();
}
