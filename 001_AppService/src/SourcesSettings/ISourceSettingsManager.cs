using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.SourcesSettings;

/// <summary>
/// Per-source and default source settings, with the manager life cycle.
/// </summary>
public interface ISourceSettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, ISourceSettingsManagerGetters, ISourceSettingsManagerSetters
{
}
