using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.OSD;

/// <summary>
/// On-screen display visibility and overlay messages, with the manager life cycle.
/// </summary>
public interface IOSDManager : IManager<OperationOutcome>, IInternalDataEventSource, IOSDManagerGetters, IOSDManagerSetters
{
}
