using AppService.Managers;
using InternalTypes.Device;
using SignalR.Events;

namespace AppService.Certificates;

/// <summary>
/// Web server certificates and certificate authorities, with the manager life cycle.
/// </summary>
public interface ICertificatesManager : IManager<OperationOutcome>, IInternalDataEventSource, ICertificatesManagerGetters, ICertificatesManagerSetters
{
}
