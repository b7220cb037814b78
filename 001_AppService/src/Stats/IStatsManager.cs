using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Stats;

/// <summary>
/// CPU and memory statistics, with the manager life cycle.
/// </summary>
public interface IStatsManager : IManager<OperationOutcome>, IInternalDataEventSource
{
}
