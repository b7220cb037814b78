/*
 * Exposes NMOS node status, the registration and query status of the connected registry, and the
 * available registry servers.
 */
using System.Collections.Generic;
using InternalTypes.Nmos;

namespace AppService.Nmos;

public interface INmosStatusManagerGetters
{
    NmosNodeStatus NmosNodeStatus { get; }

    NmosRegistryServiceStatus ConnectedNmosRegistryRegistrationStatus { get; }

    NmosRegistryServiceStatus ConnectedNmosRegistryQueryStatus { get; }

    List<NmosRegistryServerInformation> AvailableRegistryServers { get; }
}
