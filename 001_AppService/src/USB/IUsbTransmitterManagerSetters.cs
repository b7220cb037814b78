using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
/// Interface for setting USB Transmitter Manager information.
/// </summary>
public interface IUsbTransmitterManagerSetters
{
    /// <summary>
    ///  Setup the transmitter to be ready to accept USB connection.
    /// </summary>
    /// <param name="receiverUuid"> The receiver's uuid. </param>
    /// <param name="receiverIpAddress"> The receiver's IP address. </param>
    /// <param name="encryptionData"> The encryption key and initialization vector for symmetric encryption over the network. </param>
    /// <returns> The operation outcome. </returns>
    OperationOutcome SetupTxForRx(string receiverUuid, string receiverIpAddress, UsbEncryptionData encryptionData);

    /// <summary>
    /// Cleanup previously setup for a receiver on the transmitter.
    /// </summary>
    /// <param name="receiverUuid"> The receiver's uuid </param>
    /// <param name="receiverIpAddress"> The receiver's IP address </param>
    /// <returns> The operation outcome </returns>
    OperationOutcome TeardownTxForRx(string receiverUuid, string receiverIpAddress);

    /// <summary>
    /// Sets the USB sharing mode configuration for when a new connection is requested from another RX.
    /// </summary>
    /// <param name="sharingMode"></param>
    OperationOutcome SetConnectionSharingMode(SharingMode sharingMode);

    /// <summary>
    /// Turns the transmitter's local HID devices on or off.
    /// </summary>
    OperationOutcome SetHostHidEnabled(bool enable);
}
