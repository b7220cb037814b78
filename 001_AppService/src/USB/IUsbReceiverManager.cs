using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.USB;

/// <summary>
/// USB on a receiver (rules, devices, host HID), with the manager life cycle.
/// </summary>
public interface IUsbReceiverManager : IManager<OperationOutcome>, IInternalDataEventSource, IUsbReceiverManagerGetters, IUsbReceiverManagerSetters
{
}
