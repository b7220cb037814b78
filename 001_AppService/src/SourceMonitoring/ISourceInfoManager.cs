using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.SourceMonitoring;

/// <summary>
/// Sources seen on the network, with the manager life cycle.
/// </summary>
public interface ISourceInfoManager : IManager<OperationOutcome>, IInternalDataEventSource, ISourceInfoManagerGetters
{
}
