using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
/// Interface for setting USB Receiver Manager information.
/// </summary>
public interface IUsbReceiverManagerSetters
{
    /// <summary>
    /// Tells the USB to connect to the transmitter with given serial number.
    /// </summary>
    /// <param name="transmitterSerialNumber">The TX Serial number.</param>
    /// <returns>Operation Outcome</returns>
    OperationOutcome ConnectTx(string transmitterSerialNumber);

    /// <summary>
    /// Tells the USB to disconnect from current tx.
    /// </summary>
    /// <returns>Operation Outcome</returns>
    OperationOutcome DisconnectTx();

    /// <summary>
    /// Sets the USB rule for the specified family.
    /// </summary>
    /// <param name="familyId">USB family id. </param>
    /// <param name="rule">USB rule to set to. </param>
    /// <returns></returns>
    OperationOutcome SetUsbFamilyRule(UsbFamilyId familyId, UsbRule rule);

    /// <summary>
    /// Sets the USB rule of a specific device.
    /// </summary>
    /// <param name="usbId">The USB device id.</param>
    /// <param name="settings">The USB device settings. Either Override or Allow</param>
    /// <returns>Operation Outcome</returns>
    OperationOutcome SetUsbOverrideRule(string usbId, UsbDeviceSettings settings);

    /// <summary>
    /// Removes the per-device override, so the device falls back to the rule for its family.
    /// </summary>
    OperationOutcome DeleteUsbOverrideRule(string usbId);
}
