using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Connection;

/// <summary>
/// Receiver side of the connection to a transmitter, with the manager life cycle.
/// </summary>
public interface IReceiverConnectionManager : IManager<OperationOutcome>, IInternalDataEventSource, IReceiverConnectionGetters, IReceiverConnectionSetters, IConnectedStatus
{
}
