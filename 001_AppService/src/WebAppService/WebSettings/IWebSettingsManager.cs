using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace WebAppService.WebSettings;

/// <summary>
/// Web application sources, folders and known USB devices, with the manager life cycle.
/// </summary>
public interface IWebSettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, IWebSettingsGetters, IWebSettingsManagerSetters
{
}
