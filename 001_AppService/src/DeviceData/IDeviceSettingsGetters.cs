/*
 * Reads device settings and the key strings that name them; button lock and locate-device each
 * appear twice, once as a setting and once as a status.
 */
using InternalTypes.Device;

namespace AppService.DeviceData;

public interface IDeviceSettingsGetters
{
    /// <summary>
    /// The key properties name the values below, with separate keys for setting and status.
    /// </summary>
    string HardwareButtonsLockSettingKey { get; }

    string HardwareButtonsLockStatusKey { get; }

    string LocateDeviceSettingKey { get; }

    string LocateDeviceStatusKey { get; }

    OperationalMode OperationalModeSettings { get; }

    DeviceIdentity DeviceIdentity { get; }

    ButtonLock HardwareButtonsLock { get; }

    ButtonLock HardwareButtonsLockStatus { get; }

    int Volume { get; }

    bool MuteStatus { get; }

    bool IsLocateDeviceEnabledStatus { get; }

    bool IsLocateDeviceEnabledSetting { get; }
}
