using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Locale;

/// <summary>
/// Keyboard layout, with the manager life cycle.
/// </summary>
public interface ILocaleManager : IManager<OperationOutcome>, IInternalDataEventSource, ILocaleGetters, ILocaleSetters
{
}
