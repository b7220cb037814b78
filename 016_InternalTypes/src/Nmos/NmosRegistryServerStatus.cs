/*
 * Holds the status of a registry's query and registration services; either may be absent.
 */
using SignalR.Attributes;

namespace InternalTypes.Nmos
{
    [SignalRPublicName("internal.status.nmos.registry")]
    public record NmosRegistryServerStatus()
    {
        public NmosRegistryServiceStatus? Query { get; init; }
        public NmosRegistryServiceStatus? Registration { get; init; }
    }
}
