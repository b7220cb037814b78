/*
 * Snapshot of one registry service's address, port, API version and authentication flag.
 */
namespace InternalTypes.Nmos
{
    public record NmosRegistryServiceStatus(string Address, int Port, NmosApiVersion ApiVersion, bool AuthenticationRequired = false);
}
