using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Audio;

/// <summary>
/// Audio connector information and signal status, with the manager life cycle.
/// </summary>
public interface IAudioManager : IManager<OperationOutcome>, IInternalDataEventSource, IAudioManagerGetters
{
}
