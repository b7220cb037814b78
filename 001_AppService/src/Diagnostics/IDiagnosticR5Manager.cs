/*
 * Manages R5 diagnostics: two update calls refresh the status and the data configuration, and two
 * setters apply control and other settings, each returning an OperationOutcome.
 */
using AppService.Diagnostics.R5;
using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Diagnostics;

public interface IDiagnosticR5Manager : IDiagnosticR5Getters, IManager<OperationOutcome>, IInternalDataEventSource
{
    Task<OperationOutcome> UpdateDiagnosticR5StatusAsync();

    Task<OperationOutcome> UpdateDiagnosticDataConfigAsync();

    Task<OperationOutcome> SetR5DiagnosticControlSettingsAsync(ControlSettings controlSettings);

    Task<OperationOutcome> SetDiagnosticOtherSettingsAsync(OtherSettings otherSettings);
}
