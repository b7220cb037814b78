using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Nmos;

/// <summary>
/// NMOS node and registry settings, with the manager life cycle.
/// </summary>
public interface INmosSettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, INmosSettingsGetters, INmosSettingsSetters
{
}
