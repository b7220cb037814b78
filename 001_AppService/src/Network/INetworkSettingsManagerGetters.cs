/*
 * Read side of network settings: the hostname, the IGMP control, the NTP-enabled interface names
 * and the per-interface Ethernet configurations, keyed by interface name.
 */
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using InternalTypes.Network;

namespace AppService.Network;

public interface INetworkSettingsManagerGetters
{
    string Hostname { get; }

    IgmpControl IgmpControl { get; }

    ReadOnlyCollection<string> NtpEnabledInterfaces { get; }

    ReadOnlyDictionary<string, EthernetInterfaceConfig> AllNetworkInterfaceSettings { get; }

    /// <summary>
    /// The attribute guarantees config is non-null when true is returned.
    /// </summary>
    bool TryGetInterfaceSettings(string interfaceName, [NotNullWhen(true)] out EthernetInterfaceConfig? config);
}
