using System;
using System.Collections.Generic;
using AppService.Hotkeys.Types;
using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
///     Interface for the USB Receiver Provider. This interface is used to perform all functionalities of USB RX.
/// </summary>
public interface IUsbReceiverProvider : IUsbProvider
{

    /// <summary>
    /// Raised when the USB input matches one of the combinations registered with SetHotkeys.
    /// </summary>
    event EventHandler<UsbHotkeyPressedEventArgs>? HotkeyPressed;

    /// <summary>
    /// Fires when a USB device is added/removed/updated/reset.
    /// </summary>
    event EventHandler<UsbDeviceChangedEventArgs>? UsbDeviceChanged;

    /// <summary>
    /// Fires when the list of devices connected signaled by Guestusb is changed.
    /// </summary>
    event EventHandler<UsbClientChangedEventArgs>? UsbClientChanged;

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
    /// RedirectToOsd and RedirectToFocus switch where USB input is sent.
    /// </summary>
    OperationOutcome RedirectToOsd();

    OperationOutcome RedirectToFocus();

    /// <summary>
    /// Refreshes the usb device status.
    /// </summary>
    /// <param name="busId">busId</param>
    void RefreshDeviceStatus(string busId);

    /// <summary>
    /// Gets an Encryption Key for TX connections.
    /// </summary>
    /// <param name="encryptionData">USB Encryption Data. </param>
    /// <returns>Operation Outcome</returns>
    OperationOutcome GetEncryptionKey(out UsbEncryptionData encryptionData);

    /// <summary>
    /// Gets UUID of the TX which connected to this RX. Used for encryptionKey
    /// </summary>
    /// <param name="txUuid">TX UUID</param>
    OperationOutcome GetTxUuid(out string txUuid);

    /// <summary>
    /// Class rules are given as a whole map keyed by class id.
    /// </summary>
    OperationOutcome SetUsbClassRule(Dictionary<UsbClassId, UsbRule> usbRulesByClassId);

    OperationOutcome SetUsbOverrideRule(UsbDeviceSettings settings);

    /// <summary>
    /// Takes the settings object, unlike the manager, which removes an override by USB id.
    /// </summary>
    OperationOutcome DeleteUsbOverrideRule(UsbDeviceSettings settings);

    /// <summary>
    /// Replaces the full set of watched hotkey combinations.
    /// </summary>
    OperationOutcome SetHotkeys(KeyCombination[] hotkeys);
}
