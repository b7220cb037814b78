using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using InternalTypes.Device;

namespace AppService.USB;

/// <summary>
/// Interface for getting USB Receiver Manager information.
/// </summary>
public interface IUsbReceiverManagerGetters
{

    /// <summary>
    /// Gets all USB Default Rules in a dictionary with USB family id.
    /// </summary>
    Dictionary<UsbFamilyId, UsbRule> AllDefaultRulesByFamilyId { get; }

    /// <summary>
    /// Gets all current USB Rules in a dictionary with USB family id.
    /// </summary>
    Dictionary<UsbFamilyId, UsbRule> AllCurrentRulesByFamilyId { get; }

    /// <summary>
    /// Gets all the USB device settings in a dictionary with USB id.
    /// </summary>
    Dictionary<string, UsbDeviceSettings> AllDeviceSettingsById { get; }

    /// <summary>
    /// Gets all the USB device status in a dictionary with USB id.
    /// </summary>
    Dictionary<string, UsbDeviceStatus> AllDeviceStatusById { get; }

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
    /// Attempts to get the default USB rule for the specified USB family id.
    /// </summary>
    /// <param name="family">USB family id. </param>
    /// <param name="defaultUsbRule">Default USB rule object. If exists, else null.</param>
    /// <returns>True if rule exists, False if it doesn't.</returns>
    bool TryGetDefaultUsbRuleForFamilyId(UsbFamilyId family, [NotNullWhen(true)] out UsbRule? defaultUsbRule);

    /// <summary>
    /// Attempts to get the current USB rule for the specified USB family id.
    /// </summary>
    /// <param name="family">USB family id. </param>
    /// <param name="currentUsbRule">Currennt USB rule object. If exists, else null.</param>
    /// <returns>True if rule exists, False if it doesn't.</returns>
    bool TryGetCurrentUsbRuleForFamilyId(UsbFamilyId family, [NotNullWhen(true)] out UsbRule? currentUsbRule);

    /// <summary>
    /// Attempts to get the USB device setting.
    /// </summary>
    /// <param name="usbId"></param>
    /// <param name="usbDeviceSettings"></param>
    /// <returns>True if setting exists, False if it doesn't.</returns>
    bool TryGetDeviceSettings(string usbId, [NotNullWhen(true)] out UsbDeviceSettings usbDeviceSettings);

    /// <summary>
    /// Attempts to get the USB device status.
    /// </summary>
    /// <param name="usbId"></param>
    /// <param name="usbDeviceStatus"></param>
    /// <returns>True if status exists, False if it didn't.</returns>
    bool TryGetDeviceStatus(string usbId, [NotNullWhen(true)] out UsbDeviceStatus usbDeviceStatus);
}
