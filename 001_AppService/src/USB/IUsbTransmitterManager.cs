using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.USB;

/// <summary>
/// USB on a transmitter, with the manager life cycle.
/// </summary>
public interface IUsbTransmitterManager : IManager<OperationOutcome>, IInternalDataEventSource, IUsbTransmitterManagerGetters, IUsbTransmitterManagerSetters
{
}
