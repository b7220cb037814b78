using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.DeviceData;

/// <summary>
/// Device settings (identity, operational mode, volume, buttons ...), with the manager life cycle.
/// </summary>
public interface IDeviceSettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, IDeviceSettingsGetters, IDeviceSettingsSetters
{
}
