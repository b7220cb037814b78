using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Controllers;
using AppService.Controllers.Network;
using InternalTypes.Network;
using YamlDotNet.RepresentationModel;

namespace AppService.Network
{
    /// <summary>
    /// Helper class with extension methods for controllers network settings. 
    /// </summary>
    public static class NetworkSettingsExtension
    {
        /// <summary>
        /// Converts old Sonic-Mgmt REST API settings format to new one.
        /// </summary>
        /// <param name="newSettings">new controller settings.</param>
        /// <returns>old format of Sonic Mgmt settings</returns>
        public static EthernetInterfaceConfig ToInternal(this NetworkInterfaceSettings newSettings)
        {
            EthernetInterfaceConfig ethConfigToRet = new();
            List<RouteConfig>? routes = null;
            List<string>? addresses = null;

            #region IPv4 section
            if (newSettings.Ipv4 is null)
            {
                // Dhcp4 is set to null only when there is no IPv4 block. An assignment method that
                // is neither Automatic nor Manual also leaves Dhcp4 as it was.
                ethConfigToRet = ethConfigToRet with { Dhcp4 = null };
            }
            else
            {
                switch (newSettings.Ipv4?.AddressAssignmentMethod)
                {
                    case AssignmentMethod.Automatic:
                        ethConfigToRet = ethConfigToRet with { Dhcp4 = true };
                        break;
                    case AssignmentMethod.Manual:
                        ethConfigToRet = ethConfigToRet with { Dhcp4 = false };
                        break;
                }

                // Process only if handling Ipv4 manually
                if (newSettings.Ipv4?.AddressAssignmentMethod == AssignmentMethod.Manual)
                {
                    // Process IPv4 gateway
                    if (!string.IsNullOrWhiteSpace(newSettings.Ipv4?.Gateway))
                    {
                        // Create here. Other protocols can share the same array.
                        RouteConfig v4Route = new()
                        {
                            To = "default",
                            Via = newSettings.Ipv4.Gateway.ToString(),
                            OnLink = true,
                            Metric = NetworkConnectorUtils.GetRouteMetricForInterface(newSettings.Name.ToInternal()),
                            Type = "unicast"
                        };

                        // The list is created only when the first route is added, so with no
                        // gateways Routes stays null and is left out of the YAML.
                        routes ??= new List<RouteConfig>();
                        routes.Add(v4Route);
                    }


                    var ipv4Address = newSettings.Ipv4?.Address;
                    var ipv4NetMask = newSettings.Ipv4?.NetMask;
                    var ipv4PrefixLen = IPv4Address.GetPrefixLenFromNetmask(ipv4NetMask);

                    // Assign IPv4 address
                    if (!string.IsNullOrWhiteSpace(ipv4Address) && ipv4PrefixLen.HasValue)
                    {
                        addresses ??= new();
                        addresses.Add($"{ipv4Address}/{ipv4PrefixLen}");
                    }
                }
            }
            #endregion

            #region IPv6 section
            if (newSettings.Ipv6 is null)
            {
                ethConfigToRet = ethConfigToRet with
                {
                    Dhcp6 = null,
                    AcceptRa = false
                };
            }
            else
            {
                // Router advertisements are accepted whenever any IPv6 block is present, whatever
                // its assignment method.
                ethConfigToRet = ethConfigToRet with
                {
                    AcceptRa = true
                };

                switch (newSettings.Ipv6?.AddressAssignmentMethod)
                {
                    case AssignmentMethod.Automatic:
                        ethConfigToRet = ethConfigToRet with { Dhcp6 = true };
                        break;
                    case AssignmentMethod.Manual:
                        ethConfigToRet = ethConfigToRet with { Dhcp6 = false };
                        break;
                }

                // Process only if handling Ipv6 manually
                if (newSettings.Ipv6?.AddressAssignmentMethod == AssignmentMethod.Manual)
                {
                    // Process IPv6 gateway
                    if (!string.IsNullOrWhiteSpace(newSettings.Ipv6?.Gateway))
                    {
                        RouteConfig v6Route = new()
                        {
                            To = "::/0",
                            Via = newSettings.Ipv6.Gateway.ToString(),
                            OnLink = true,
                            Metric = NetworkConnectorUtils.GetRouteMetricForInterface(newSettings.Name.ToInternal()),
                            Type = "unicast"
                        };

                        routes ??= new List<RouteConfig>();
                        routes.Add(v6Route);
                    }


                    var ipv6Address = newSettings.Ipv6?.Address;
                    var ipv6PrefixLen = newSettings.Ipv6?.PrefixLength;

                    // Assign IPv6 address
                    if (!string.IsNullOrWhiteSpace(ipv6Address) && ipv6PrefixLen.HasValue)
                    {
                        addresses ??= new();
                        addresses.Add($"{ipv6Address}/{ipv6PrefixLen}");
                    }
                }
            }
            #endregion

            #region LinkLocal section

            // Set default behavior, to use DHCP4 in case of mostly disable networks and don't set with empty IP.
            if (newSettings.Ipv4 is null && newSettings.Ipv6 is null)
            {
                // This must run before link-local is worked out, because the switch below reads
                // Dhcp4. With both families null, the result is Dhcp4 true and Dhcp6 null, so
                // link-local is only ipv4.
                ethConfigToRet = ethConfigToRet with { Dhcp4 = true };
            }

            // The tuple pairs "DHCP4 is true" with "DHCP6 has any value", so a manual IPv6 setup
            // (Dhcp6 = false) still counts as true. Example: Dhcp4 = true with Dhcp6 = false gives
            // ipv4 and ipv6, and Dhcp4 = false with Dhcp6 = null gives an empty list.
            YamlSequenceNode linkLocal = (ethConfigToRet.Dhcp4 == true, ethConfigToRet.Dhcp6.HasValue) switch
            {
                (false, false) => new YamlSequenceNode(),
                (false, true) => new YamlSequenceNode("ipv6"),
                (true, false) => new YamlSequenceNode("ipv4"),
                (true, true) => new YamlSequenceNode("ipv4", "ipv6")
            };
            #endregion

            #region Nameservers section
            var v4Nameservers = newSettings.Ipv4?.DnsServers?.Where(x => !string.IsNullOrEmpty(x));
            var v6Nameservers = newSettings.Ipv6?.DnsServers?.Where(x => !string.IsNullOrEmpty(x));

            List<string>? dnsServers = null;

            // Blank and empty entries are dropped, and the IPv4 servers come before the IPv6
            // servers. If neither family has a server, Addresses stays null.
            if (v4Nameservers != null && v4Nameservers.Any())
            {
                dnsServers ??= new();
                dnsServers = dnsServers.Concat(v4Nameservers).ToList();
            }

            if (v6Nameservers != null && v6Nameservers.Any())
            {
                dnsServers ??= new();
                dnsServers = dnsServers.Concat(v6Nameservers).ToList();
            }

            // A NameServers object is always attached, even when both Addresses and Search are
            // null.
            NameServers nameServers = new()
            {
                Addresses = dnsServers,
                Search = newSettings.SearchDomains?.Where(x => !string.IsNullOrEmpty(x)).ToList()
            };
            #endregion

            return ethConfigToRet with
            {
                Mtu = newSettings.Mtu.ToString(),
                LinkLocal = linkLocal,
                Nameservers = nameServers,
                Addresses = addresses,
                Routes = routes
            };
        }

        /// <summary>
        /// Helper method that converts interface settings to Netplan interface configuration environment.
        /// </summary>
        /// <param name="cipSettings">Object to parse and analyze.</param>
        /// <returns>Netplan object with interface configuration settings.</returns>
        public static EthernetInterfaceConfig ToNetworkConfig(this ConvertIP.Types.NetworkInterface cipSettings)
        {
            // Set default values - used mostly for variables. Netplan doesn't use them at all but there is chance
            // that some developer may start to use it in the future, hence the variables must be nullable.
            bool dhcp4 = !cipSettings.IsIpv4Static;
            bool dhcp6 = !cipSettings.IsIpv6Static;

            List<string>? ipAddresses = null;
            List<RouteConfig>? routes = null;

            #region IPv4 settings
            // If static then process mandatory fields - address & gateway. 
            // Gateway is not mandatory for static address because host may have multiple broadcast domains.
            if (cipSettings.IsIpv4Static && !string.IsNullOrEmpty(cipSettings.IPv4Address) && cipSettings.IPv4Address != "0.0.0.0")
            {
                var address = cipSettings.IPv4Address;
                var netmask = IPv4Address.GetPrefixLenFromNetmask(cipSettings.IPv4Netmask); //CIDR notation - 192.168.1.0/24 

                if (!string.IsNullOrWhiteSpace(address) && netmask.HasValue)
                {
                    ipAddresses ??= new();
                    ipAddresses.Add($"{address}/{netmask}");
                }


                // Gateway is required
                // - If empty - outgoing traffic doesn't work unless it's local network
                // - If not IP address - YAML validation fails.
                // - if deprecated IP (0.0.0.0)
                if (!string.IsNullOrEmpty(cipSettings.IPv4Gateway) && cipSettings.IPv4Gateway != "0.0.0.0")
                {
                    // Unlike ToInternal, this route has no metric.
                    RouteConfig v4Route = new()
                    {
                        To = "default",
                        Via = cipSettings.IPv4Gateway,
                        OnLink = true,
                        Type = "unicast"
                    };

                    routes ??= new List<RouteConfig>();
                    routes.Add(v4Route);
                }
            }
            #endregion

            #region IPv6 settings
            // If static then process mandatory fields - address & gateway.
            if (cipSettings.IsIpv6Static)
            {
                var address = cipSettings.IPv6Address;
                var netmask = cipSettings.IPv6PrefixLen;
                // :: and a prefix length of zero or less are treated as "no address".
                if (!string.IsNullOrWhiteSpace(address) && address != "::" && netmask > 0)
                {
                    ipAddresses ??= new();
                    ipAddresses.Add($"{address}/{netmask}");
                }

                // Gateway is required
                // - If empty - outgoing traffic doesn't work unless it's local network
                // - If not IP address - YAML validation fails.
                // - if deprecated IP (::)
                if (!string.IsNullOrWhiteSpace(cipSettings.IPv6Gateway) && cipSettings.IPv6Gateway != "::")
                {
                    RouteConfig v6Route = new()
                    {
                        To = "::/0",
                        Via = cipSettings.IPv6Gateway,
                        OnLink = true,
                        Type = "unicast"
                    };

                    routes ??= new List<RouteConfig>();
                    routes.Add(v6Route);
                }
            }

            #endregion

            #region Set LinkLocal - link local define what address family each interface uses
            // When DHCP4 is off, link-local is only ipv6, and DHCP6 does not change this.
            YamlSequenceNode linkLocal = dhcp4 switch
            {
                false => new YamlSequenceNode("ipv6"),
                true => new YamlSequenceNode("ipv4", "ipv6")
            };

            #endregion

            #region Set DNS addresses
            NameServers? nameServers = null;

            // IPv4 search domains are added first and IPv6 ones after them. Duplicates are kept.
            if (cipSettings.IPv4SearchDomain.Any())
            {
                nameServers ??= new();
                nameServers = nameServers with { Search = nameServers.Search ?? new List<string>() };
                foreach (var item in cipSettings.IPv4SearchDomain)
                {
                    nameServers.Search?.Add(item);
                }
            }

            if (cipSettings.IPv6SearchDomain.Any())
            {
                nameServers ??= new();
                nameServers = nameServers with { Search = nameServers.Search ?? new List<string>() };
                foreach (var item in cipSettings.IPv6SearchDomain)
                {
                    nameServers.Search?.Add(item);
                }
            }

            if (!string.IsNullOrEmpty(cipSettings.IPv4Dns) && cipSettings.IPv4Dns != "0.0.0.0")
            {
                nameServers ??= new();
                nameServers = nameServers with { Addresses = nameServers.Addresses ?? new() };
                nameServers.Addresses?.Add(cipSettings.IPv4Dns);
            }

            if (!string.IsNullOrEmpty(cipSettings.IPv6Dns) && cipSettings.IPv6Dns != "::")
            {
                nameServers ??= new();
                nameServers = nameServers with { Addresses = nameServers.Addresses ?? new() };
                nameServers.Addresses?.Add(cipSettings.IPv6Dns);
            }
            #endregion

            EthernetInterfaceConfig newNetplanConfig = new()
            {
                Dhcp4 = dhcp4,
                Dhcp6 = dhcp6,
                AcceptRa = !string.IsNullOrEmpty(cipSettings.IPv6Address),
                Addresses = ipAddresses,
                Routes = routes,
                Dhcp4Overrides = null,// Do not overwrite any of DNS servers obtained via DHCP server.
                Dhcp6Overrides = null,// Do not overwrite any of DNS servers obtained via DHCP server.
                Nameservers = nameServers,
                LinkLocal = linkLocal,
                Mtu = null,
            };

            return newNetplanConfig;
        }
    }
}
