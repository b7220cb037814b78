using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.VideoSettings;

/// <summary>
/// Video connectors, EDID and pass-through, with the manager life cycle.
/// </summary>
public interface IVideoManager : IManager<OperationOutcome>, IInternalDataEventSource, IVideoManagerGetters, IVideoSettingsManagerSetters
{
}
