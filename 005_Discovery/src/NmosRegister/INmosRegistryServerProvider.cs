using InternalTypes.Nmos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Discovery.NmosRegister
{
    /// <summary>
    /// A provider for automatic registry discovery. 
    /// 
    /// The interface is relevant for the server, as it can be used to provide the needed information, as well as getting updates
    /// into to which servers are discovered. The events will be triggered if available servers are discovered
    /// </summary>
    public interface INmosRegistryServerProvider
    {
        /// <summary>
        /// Raised with the whole server list each time the set of known registry servers changes.
        /// </summary>
        event System.EventHandler<List<NmosRegistryServerInformation>> NmosServerStateChanged;

        /// <summary>
        /// A list that will be updated from the server and will contain a list of any and all server the server has discovered
        /// </summary>
        List<NmosRegistryServerInformation> ServerList { get; }

        /// <summary>
        /// Manual override of provided server. If there is only one server found, use that for all discovered lists.
        /// </summary>
        Task<NmosRegistryServerInformation> TryGetManualServerAddress(NmosRegistryServerSettings manualSettings);

        /// <summary>
        /// Checks if there is a reason to run a full automatic discovery process again, and if so, do so and later update the internal server list.
        /// </summary>
        Task RestartAutomaticDiscoveryAsync(bool useDnsSd, bool useMdns, IList<string> allowedInterfaces, IList<string> searchDomains);

        /// <summary>
        /// Stop just the automatic discovery process, but leave the now-discovered servers as they are.
        /// </summary>
        Task StopAutomaticDiscoverAsync();
    }
}
