/*
 * Maps between full USB receiver data and its persisted settings form by carrying over only
 * RulesByFamilyId and DeviceSettingsById. Any other members are left at their defaults or dropped.
 */
using InternalTypes.Device;

namespace AppService.USB;

internal static class UsbReceiverDataExtensions
{
    public static UsbReceiverData ToCompleteData(this UsbReceiverSavedSettingsData settingsData)
        => new()
        {
            RulesByFamilyId = settingsData.RulesByFamilyId,
            DeviceSettingsById = settingsData.DeviceSettingsById,
        };

    public static UsbReceiverSavedSettingsData ToSettingsDataOnly(this UsbReceiverData data)
        => new()
        {
            RulesByFamilyId = data.RulesByFamilyId,
            DeviceSettingsById = data.DeviceSettingsById,
        };
}
