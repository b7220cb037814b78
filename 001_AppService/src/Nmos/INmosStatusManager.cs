using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Nmos;

/// <summary>
/// NMOS node and registry status, with the manager life cycle.
/// </summary>
public interface INmosStatusManager : IManager<OperationOutcome>, IInternalDataEventSource, INmosStatusManagerGetters
{
}
