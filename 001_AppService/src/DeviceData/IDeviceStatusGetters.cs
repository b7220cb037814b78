/*
 * Reads the operational mode status and integer temperatures for the device and two SFPs.
 */
using InternalTypes.Device;

namespace AppService.DeviceData;

public interface IDeviceStatusGetters
{
    OperationalMode OperationalModeStatus { get; }

    int DeviceTemperature { get; }

    int Sfp1Temperature { get; }

    int Sfp2Temperature { get; }
}
