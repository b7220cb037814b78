using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Licenses;

/// <summary>
/// Installed licenses, with the manager life cycle.
/// </summary>
public interface ILicensesStatusManager : IManager<OperationOutcome>, IInternalDataEventSource, ILicensesStatusGetters, ILicensesStatusSetters
{
}
