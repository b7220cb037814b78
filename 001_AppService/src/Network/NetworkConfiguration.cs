/*
 * Holds per-interface Ethernet settings keyed by interface name, together with a format version
 * and a renderer name. It answers two queries on that map. One looks up a single interface, using
 * a default name when none is given. The other lists the interfaces whose DHCP overrides leave NTP
 * in use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AppService.Network
{
    public sealed record NetworkConfiguration
    {
        /// <summary>
        /// Used by GetEthernetProperties when the caller passes no interface name.
        /// </summary>
        private const string DefaultInterfaceName = "ethif";
        private readonly Dictionary<string, EthernetInterfaceConfig> ethernets;
        private readonly int version;
        private readonly string renderer;

        public Dictionary<string, EthernetInterfaceConfig> Ethernets { get => this.ethernets; init => this.ethernets = value; }

        public int Version { get => this.version; init => this.version = value; }

        public string Renderer { get => this.renderer; init => this.renderer = value; }

        /// <summary>
        /// Defaults are version 2 and the "networkd" renderer, with no interfaces.
        /// </summary>
        public NetworkConfiguration()
        {
            ethernets = new Dictionary<string, EthernetInterfaceConfig>();
            version = 2;
            renderer = "networkd";
        }

        /// <summary>
        /// Find Ethernets Properties for a given interface in configuration
        /// </summary>
        public EthernetInterfaceConfig? GetEthernetProperties(string? interfaceName = null)
            => this.Ethernets?.FirstOrDefault(p => p.Key == (interfaceName ?? DefaultInterfaceName)).Value;

        /// <summary>
        /// Returns the list of ethernet interfaces where NTP server is enabled (i.e. dhcp is enabled and usentp is true)
        /// </summary>
        public List<string> GetNtpEnabledEthernetInterfaces()
        {
            var ret = new List<string>();
            foreach (var eth in this.Ethernets)
            {
                var ifname = eth.Key;
                var ethconf = eth.Value;

                // Null entries are skipped, so an interface mapped to null is never listed.
                if (ethconf != null)
                {
                    // An interface with no DHCP overrides at all counts as NTP-enabled.
                    if (ethconf.Dhcp4Overrides == null && ethconf.Dhcp6Overrides == null)
                    {
                        ret.Add(ifname);
                    }
                    else if (ethconf.Dhcp4Overrides != null)
                    {
                        // When Dhcp4Overrides exists, its UseNtp alone decides and Dhcp6Overrides
                        // is ignored: with Dhcp4 UseNtp false and Dhcp6 UseNtp true, the interface
                        // is left out.
                        if (ethconf.Dhcp4Overrides.UseNtp)
                        {
                            ret.Add(ifname);
                        }
                    }
                    else if (ethconf.Dhcp6Overrides != null)
                    {
                        if (ethconf.Dhcp6Overrides.UseNtp)
                        {
                            ret.Add(ifname);
                        }
                    }
                }
            }
            // The result follows the dictionary's enumeration order and may be empty.
            return ret;
        }
    }
}
