using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Hotkeys;

/// <summary>
/// OSD and source hotkeys, with the manager life cycle.
/// </summary>
public interface IHotkeysManager : IManager<OperationOutcome>, IInternalDataEventSource, IHotkeysManagerGetters, IHotkeysManagerSetters
{
}
