/*
 * Builds public network settings, either from a hostname and connector or from a stored Ethernet
 * interface configuration. The configuration path splits each "address/prefix" string, then sorts
 * addresses, gateways and DNS servers into IPv4 or IPv6 by whether they contain '.' or ':'. It
 * takes the first match of each kind. An IPv4 block is always returned, blank when nothing is
 * configured, while IPv6 is left null in that case.
 */
using AppService.Network;
using InternalTypes.Network;

// ReSharper disable once CheckNamespace

namespace AppService.Controllers.Network.Extensions;

public static class NetworkSettingsAdapterExtensions
{
    public static NetworkSettings ToNetworkSettings(string hostname, NetworkConnectorId connector)
    {
        return new NetworkSettings
        {
            HostName = hostname,
            ControlNetworkConnector = connector
        };
    }

    public static NetworkInterfaceSettings ToPublicNetworkInterfaceSettings(this EthernetInterfaceConfigJsonSerializable currentConfig, string publicInterfaceId, NetworkConnectorId connector)
    {
        var addresses = currentConfig.Addresses?.Select(x =>
        {
            if (!x.Contains('/')) return new SimplifiedAddress { Address = x, PrefixLength = "24" };
            return new SimplifiedAddress { Address = x.Substring(0, x.IndexOf("/")), PrefixLength = x[(x.IndexOf("/") + 1)..] };
        }).ToList();

        // The IPv4 gateway is the Via of the first "default" route whose Via looks like an IPv4
        // address.
        var ipv4Gateway = currentConfig.Routes?.Where(route => route.To == "default" && route.Via.Contains('.')).FirstOrDefault()?.Via;
        var ipv4Address = addresses?.Where(x => x.Address.Contains('.')).FirstOrDefault();
        IPv4Settings? ipv4Settings;

        // A Dhcp4 value that is present, even false, is enough to build real IPv4 settings. A null
        // Dhcp4 counts as automatic assignment.
        if (ipv4Address?.Address != null || currentConfig.Dhcp4 != null)
        {
            ipv4Settings = new IPv4Settings
            {
                Address = ipv4Address?.Address ?? string.Empty,
                NetMask = IPv4Address.GetNetmaskFromPrefixLen(ipv4Address?.PrefixLength) ?? string.Empty,
                Gateway = ipv4Gateway ?? string.Empty,
                AddressAssignmentMethod = (currentConfig.Dhcp4 ?? true) ? AssignmentMethod.Automatic : AssignmentMethod.Manual,
                DnsServers = currentConfig.Nameservers?.Addresses?.Where(x => x.Contains('.')).ToList()
            };
        }
        else
        {
            // When there is no IPv4 address and no Dhcp4 value, callers still get a non-null,
            // blank IPv4 block set to Automatic.
            ipv4Settings = new IPv4Settings
            {
                Address = string.Empty,
                NetMask = string.Empty,
                Gateway = string.Empty,
                AddressAssignmentMethod = AssignmentMethod.Automatic,
                DnsServers = new List<string>()
            };
        }


        var ipv6Gateway = currentConfig.Routes?.Where(route => route.To == "::/0" && route.Via.Contains(':')).FirstOrDefault()?.Via;
        var ipv6Address = addresses?.Where(x => x.Address.Contains(':')).FirstOrDefault();
        // Stays null unless an IPv6 address or a Dhcp6 value exists.
        IPv6Settings? ipv6Settings = null;

        if (ipv6Address?.Address != null || currentConfig.Dhcp6 != null)
        {
            ipv6Settings = new IPv6Settings
            {
                Address = ipv6Address?.Address,
                PrefixLength = ipv6Address?.PrefixLength == null ? null : int.Parse(ipv6Address?.PrefixLength ?? "64"),
                Gateway = ipv6Gateway,
                AddressAssignmentMethod = (currentConfig.Dhcp6 ?? true) ? AssignmentMethod.Automatic : AssignmentMethod.Manual,
                DnsServers = currentConfig.Nameservers?.Addresses?.Where(x => x.Contains(':')).ToList()
            };
        }

        var searchDomains = currentConfig.Nameservers?.Search;

        return new NetworkInterfaceSettings
        {
            Ipv4 = ipv4Settings,
            Ipv6 = ipv6Settings,
            SearchDomains = searchDomains != null ? new List<string>(searchDomains) : new List<string>(),
            Mtu = string.IsNullOrEmpty(currentConfig.Mtu) ? 1500 : int.Parse(currentConfig.Mtu),
            ConnectorId = connector,
            Name = publicInterfaceId
        };
    }

    /// <summary>
    /// Holds one address split into its address part and its prefix text.
    /// </summary>
    private struct SimplifiedAddress
    {
        public string Address;
        public string PrefixLength;
    }
}
