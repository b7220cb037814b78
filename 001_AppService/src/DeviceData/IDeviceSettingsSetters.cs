/*
 * Changes device settings asynchronously, each call returning an OperationOutcome, and hands out
 * the key strings for flashing, volume and mute.
 */
using InternalTypes.Device;

namespace AppService.DeviceData;

public interface IDeviceSettingsSetters
{
    Task<OperationOutcome> SetOperationModeAsync(OperationalMode operationMode);

    Task<OperationOutcome> SetDeviceIdentityAsync(DeviceIdentity newIdentity);

    Task<OperationOutcome> SetHardwareButtonsLockAsync(ButtonLock hardwareButtonsLock);

    Task<OperationOutcome> SetVolumeAsync(int volume);

    /// <summary>
    /// Takes mute as a flag, separate from the volume level.
    /// </summary>
    Task<OperationOutcome> MuteVolumeAsync(bool status);

    Task<OperationOutcome> SetLocateDeviceEnabledAsync(bool enabled);

    string GetFlashingEnabledKey();

    string GetVolumeKey();

    string GetMuteVolumeKey();
}
