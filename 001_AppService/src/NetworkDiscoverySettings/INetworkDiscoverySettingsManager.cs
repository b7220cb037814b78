using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.NetworkDiscoverySettings;

/// <summary>
/// Device discovery methods and modes, with the manager life cycle.
/// </summary>
public interface INetworkDiscoverySettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, INetworkDiscoverySettingsManagerGetters, INetworkDiscoverySettingsManagerSetters
{
}
