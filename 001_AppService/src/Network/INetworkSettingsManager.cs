using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Network;

/// <summary>
/// Network interface settings and hostname, with the manager life cycle.
/// </summary>
public interface INetworkSettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, INetworkSettingsManagerGetters, INetworkSettingsManagerSetters
{
}
