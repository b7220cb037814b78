/*
 * Combines the status getters with manager and internal event source roles, adding one key string
 * for each temperature reading.
 */
using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.DeviceData;

public interface IDeviceStatusManager : IManager<OperationOutcome>, IInternalDataEventSource, IDeviceStatusGetters
{
    String GetTemperatureKey();

    String GetSfp1TemperatureKey();

    String GetSfp2TemperatureKey();
}
