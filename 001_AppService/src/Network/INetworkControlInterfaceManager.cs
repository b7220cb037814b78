using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Network;

/// <summary>
/// Control interface selection, with the manager life cycle.
/// </summary>
public interface INetworkControlInterfaceManager : IManager<OperationOutcome>, IInternalDataEventSource, INetworkControlInterfaceManagerGetters, INetworkControlInterfaceManagerSetters
{
}
