/*
 * Ways of choosing the NMOS registry server, from Disabled at 0 to Manual at 4.
 */
namespace ConvertIP.Types
{
    public enum NmosRegistryServerSelectionType
    {
        Disabled = 0,
        DnsMdns = 1,
        Dns = 2,
        Mdns = 3,
        Manual = 4
    }
}
