using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Network;

/// <summary>
/// Network interface status, with the manager life cycle.
/// </summary>
public interface INetworkStatusManager : IManager<OperationOutcome>, IInternalDataEventSource, INetworkStatusManagerGetters
{
}
