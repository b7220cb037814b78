using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Licenses;

/// <summary>
/// License-dependent settings, with the manager life cycle.
/// </summary>
public interface ILicensesSettingsManager : IManager<OperationOutcome>, IInternalDataEventSource, ILicensesSettingsGetters, ILicensesSettingsSetters
{
}
