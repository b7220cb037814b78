using InternalTypes.Nmos;
using System.Collections.Generic;

namespace Discovery.NmosRegister
{
    /// <summary>
    /// One multicast name service lookup for registry servers under a single service name.
    /// </summary>
    public interface INmosMdnsRegistryDiscoveryInstance
    {
        /// <summary>
        /// Discovered servers will be available here, as well as included in an event when they are changed
        /// </summary>
        List<NmosRegistryServiceInformation> DiscoveredServers { get; }

        /// <summary>
        /// Raised with the full current server list rather than only the changes.
        /// </summary>
        event System.EventHandler<List<NmosRegistryServiceInformation>>? DiscoveredServersChanged;

        string ServiceName { get; }
        void StartDiscovery();
        void StopDiscovery();
    }
}
