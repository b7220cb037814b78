/*
 * Builds a general DeviceDiscoverySettings record from a discovery client's settings, and picks
 * the discovery method by which settings interface the object implements.
 */
using InternalTypes.Discovery;

namespace AppService.NetworkDiscoverySettings;

public static class BasicDeviceClientSettingsExtension
{
    public static DeviceDiscoverySettings ToBasicSettings(this IDeviceDiscoveryClientSettings settings)
    {
        var baseSettings = new DeviceDiscoverySettings()
        {
            Active = settings.Active,
            AllowedNetworkInterfaceNames = settings.AllowedNetworkInterfaceNames?.ToList() ?? new List<string>(),
            Method = settings.ToDiscoveryMethod()
        };

        return baseSettings;
    }

    public static DeviceDiscoveryMethod ToDiscoveryMethod(this IDeviceDiscoveryBaseSettings settings)
    {
        // The first matching pattern wins, so a type implementing both interfaces maps to
        // MDNS.
        return settings switch
        {
            IMulticastDnsDiscoveryClientSettings => DeviceDiscoveryMethod.MDNS,
            ILinkLocalMulticastAnnouncerSettings => DeviceDiscoveryMethod.LLMNR,
            _ => DeviceDiscoveryMethod.Unknown
        };
    }
}
