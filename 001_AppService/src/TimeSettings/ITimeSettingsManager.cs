using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.TimeSettings;

/// <summary>
/// Time keeping (NTP, PTP, device time), with the manager life cycle.
/// </summary>
public interface ITimeSettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, ITimeSettingsGetters, ITimeSettingsSetters
{
}
