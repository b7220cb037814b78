/*
 * Converts between a list of per-port interface records (plus a hostname and an IGMP setting) and
 * one native configuration struct, and keeps that struct through a single persister bound to
 * "network-config.bin". The constructor builds a default struct and hands it to the persister with
 * the file name. TryReadNetworkSettings loads the struct and turns it back into records named
 * lan0, lan1 and lan2 by array position. WriteNetworkSettings, WriteHostname and WriteIgmpControl
 * each read the whole stored config, swap in one part and save everything again through
 * WriteAllNetworkSettings. Saving builds exactly three native slots and looks up each port by the
 * exact name "lan{i}".
 */
namespace ConvertIP
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using ConvertIP.NativeMethods;
    using ConvertIP.Types;
    using Microsoft.Extensions.Logging;
    using NetworkInterface = ConvertIP.Types.NetworkInterface;

    /// <summary>
    ///  This class provides interface thats helps to read and write the network settings in the form of NetworkInterface.
    /// </summary>
    public class CipNetworkProvider : ICipNetworkProvider
    {
        private readonly ILogger logger;
        /// <summary>
        /// The only path to stored data; every read and every save in this class goes through it.
        /// </summary>
        private readonly INativePersister<NativeMethods.NativeMethods.Cip_NetworkConfigs> persister;

        /// <summary>
        /// Initializes a new instance of the <see cref="CipNetworkProvider" /> class.
        /// </summary>
        /// <param name="loggerFactory">Instance of ILoggerFactory to write logs.</param>
        public CipNetworkProvider(ILoggerFactory loggerFactory)
        {
            this.logger = loggerFactory.CreateLogger<CipNetworkProvider>();
            // CipConfigToNativeMethods throws unless the list holds names equal to "lan0", "lan1"
            // and "lan2", so the names in TargetNetworkInterfaceNames must match those strings or
            // construction fails.
            var intialConfig = CipConfigToNativeMethods(
                GetInitialConfig(),
                "localhost",
                IgmpControl.IGMPv2);
            this.persister = new NativePersister<NativeMethods.NativeMethods.Cip_NetworkConfigs>(loggerFactory, "network-config.bin", intialConfig);
        }

        /// <inheritdoc/>
        [SuppressMessage("Style", "SA1615: Element return value should be documented", Justification = "This method is derived from an interface with proper documentation.")]
        public bool TryReadNetworkSettings(
            [NotNullWhen(true)] out List<NetworkInterface>? settings,
            [NotNullWhen(true)] out string? hostname,
            [NotNullWhen(true)] out IgmpControl? igmpControl)
        {
            // A failed load sets all three out values to null and returns false, so callers must
            // check the result before using them.
            if (this.persister.Load(out var nativeConfigs))
            {
                settings = GetCipConfigsFromNativeMethod(nativeConfigs);
                hostname = nativeConfigs.m_szHostname.szValue;
                // Plain numeric cast: the native and managed IGMP enums must share numeric values,
                // and an unknown stored number passes through unchecked.
                igmpControl = (IgmpControl)nativeConfigs.m_oIgmpControl;
                return true;
            }

            settings = null;
            hostname = null;
            igmpControl = null;
            return false;
        }

        /// <inheritdoc/>
        [SuppressMessage("Style", "SA1615: Element return value should be documented", Justification = "This method is derived from an interface with proper documentation.")]
        public bool WriteNetworkSettings(NetworkInterface networkInterface)
        {
            // Read-modify-write: the other two interfaces, the hostname and the IGMP setting are
            // carried over unchanged from what is stored.
            if (this.TryReadNetworkSettings(out var cipConfigs, out var hostname, out var igmpControl))
            {
                // Exact, case-sensitive string match against the names produced on read, which are
                // always "lan{index}".
                var index = cipConfigs.FindIndex(x => x.Name == networkInterface.Name);
                if (index != -1)
                {
                    // The whole record is replaced, so every field of the caller's record,
                    // including empty ones, overwrites the stored values.
                    cipConfigs[index] = networkInterface;
                    // Value cannot fail here, because TryReadNetworkSettings returned true and so
                    // igmpControl is non-null.
                    return this.WriteAllNetworkSettings(cipConfigs, hostname, igmpControl.Value);
                }
                else
                {
                    // Any name other than the read-back lan names ends here, and nothing is saved.
                    this.logger.LogError("Interface {InterfaceName} either cannot be configured for the R5 or the configuration file is corrupted.", networkInterface.Name);
                    return false;
                }
            }

            this.logger.LogError("Couldn't read existing network settings.");
            return false;
        }

        /// <inheritdoc/>
        [SuppressMessage("Style", "SA1615: Element return value should be documented", Justification = "This method is derived from an interface with proper documentation.")]
        public bool WriteHostname(string newHostname)
        {
            // The stored hostname is discarded; interfaces and the IGMP setting are saved back as
            // read.
            if (this.TryReadNetworkSettings(out var cipConfigs, out _, out var igmpControl))
            {
                return this.WriteAllNetworkSettings(cipConfigs, newHostname, igmpControl.Value);
            }

            this.logger.LogError("Couldn't read existing network settings.");
            return false;
        }

        /// <inheritdoc/>
        [SuppressMessage("Style", "SA1615: Element return value should be documented", Justification = "This method is derived from an interface with proper documentation.")]
        public bool WriteIgmpControl(IgmpControl newIgmpControl)
        {
            // The stored IGMP value is discarded; interfaces and the hostname are kept.
            if (this.TryReadNetworkSettings(out var cipConfigs, out var hostname, out _))
            {
                return this.WriteAllNetworkSettings(cipConfigs, hostname, newIgmpControl);
            }

            this.logger.LogError("Couldn't read existing network settings.");
            return false;
        }

        /// <inheritdoc/>
        public bool WriteAllNetworkSettings(
           List<NetworkInterface> networkInterfaces,
           string hostname,
           IgmpControl igmpControl)
        {
            // False comes only from Save returning false; a missing lan name or an unparsable
            // address makes CipConfigToNativeMethods throw, and that exception leaves this method
            // uncaught.
            if (this.persister.Save(CipConfigToNativeMethods(networkInterfaces, hostname, igmpControl)))
            {
                this.logger.LogInformation("Successfully wrote network settings for R5.");
                return true;
            }

            this.logger.LogError("Error converting network settings to R5 native method structs.");
            return false;
        }

        /// <summary>
        /// Builds the default state: IPv4 on and non-static with all-zero addresses, IPv6 off and
        /// empty, for three ports.
        /// </summary>
        private static List<NetworkInterface> GetInitialConfig()
        {
            var commonCofig = new NetworkInterface
            {
                IPv4Enabled = true,
                IPv4Address = "0.0.0.0",
                IPv4Netmask = "0.0.0.0",
                IPv4Gateway = "0.0.0.0",
                IPv4SearchDomain = new List<string>(),
                IPv4Dns = "0.0.0.0",
                IsIpv4Static = false,
                IsIpv4LlmnrActive = false,
                IsIpv4MdnsActive = false,
                IPv6Enabled = false,
                IPv6Address = string.Empty,
                IPv6PrefixLen = 0,
                IPv6Gateway = string.Empty,
                IPv6SearchDomain = new List<string>(),
                IPv6Dns = string.Empty,
                IsIpv6Static = false,
                IsIpv6LlmnrActive = false,
                IsIpv6MdnsActive = false,
                MacAddress = new PhysicalAddress(Array.Empty<byte>()),
                LinkSpeed = 0,
                IsConnected = true,
            };

            // `with` copies references, so the three entries share the same two empty
            // search-domain list objects from the template.
            var listOfInterfaces = new List<NetworkInterface>
            {
                commonCofig with { Name = TargetNetworkInterfaceNames.Lan0 },
                commonCofig with { Name = TargetNetworkInterfaceNames.Lan1 },
                commonCofig with { Name = TargetNetworkInterfaceNames.Lan2 },
            };
            return listOfInterfaces;
        }

        /// <summary>
        /// Returns 0 for null or blank input. Invalid text makes IPAddress.Parse throw.
        /// </summary>
        private static uint ConvertFromIpAddressToInteger(string ipAddress)
        {
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                return 0;
            }

            return BitConverter.ToUInt32(IPAddress.Parse(ipAddress).GetAddressBytes(), 0);
        }

        /// <summary>
        /// Produces one record per native slot, named by its position, so slot 0 becomes "lan0"
        /// whatever was saved there.
        /// </summary>
        private static List<NetworkInterface> GetCipConfigsFromNativeMethod(NativeMethods.NativeMethods.Cip_NetworkConfigs nativeConfigs)
        {
            var cipConfigs = new List<NetworkInterface>();
            // Four search-domain slots per address family on both read and write; the native
            // arrays are indexed up to this count without a length check.
            const uint numOfAddresses = 4;

            for (int i = 0; i < nativeConfigs.m_aoNetwork.Length; i++)
            {
                var ipv4Setting = nativeConfigs.m_aoNetwork[i].m_oIPv4Settings;
                var ipv4Address = ipv4Setting.m_oAddress;
                var ipv4Mask = ipv4Setting.m_oSubnetMask;
                var ipv4Gateway = ipv4Setting.m_oGateway;
                var ipv4SearchDomainList = new List<string>();
                for (int j = 0; j < numOfAddresses; j++)
                {
                    // Blank slots are skipped, so stored domains in slots 0 and 2 with slot 1
                    // empty come back as a two-item list, and the positions close up on the next
                    // save.
                    if (!string.IsNullOrWhiteSpace(ipv4Setting.m_aoSearchDomain[j].szValue))
                    {
                        ipv4SearchDomainList.Add(ipv4Setting.m_aoSearchDomain[j].szValue);
                    }
                }

                var ipv4Static = ipv4Setting.m_bStatic;
                var ipv4IsLlmnrActive = ipv4Setting.m_bLLMNR;
                var ipv4IsMdnsActive = ipv4Setting.m_bMDNS;

                var ipv6Setting = nativeConfigs.m_aoNetwork[i].m_oIPv6Settings;
                var ipv6Address = ipv6Setting.m_oAddress;
                var ipv6PrefixLen = ipv6Setting.m_uiPrefixLen;
                var ipv6Gateway = ipv6Setting.m_oGateway;
                var ipv6Static = ipv6Setting.m_bStatic;
                var ipv6IsLlmnrActive = ipv6Setting.m_bLLMNR;
                var ipv6IsMdnsActive = ipv6Setting.m_bMDNS;
                var ipv6SearchDomainList = new List<string>();
                for (int k = 0; k < numOfAddresses; k++)
                {
                    if (!string.IsNullOrWhiteSpace(ipv6Setting.m_aoSearchDomain[k].szValue))
                    {
                        ipv6SearchDomainList.Add(ipv6Setting.m_aoSearchDomain[k].szValue);
                    }
                }

                cipConfigs.Add(new NetworkInterface
                {
                    Name = $"lan{i}",
                    IPv4Address = !ipv4Address.IsZero() ? ipv4Address.ToString() : string.Empty,
                    IPv4Netmask = !ipv4Mask.IsZero() ? ipv4Mask.ToString() : string.Empty,
                    IPv4Gateway = !ipv4Gateway.IsZero() ? ipv4Gateway.ToString() : string.Empty,
                    IPv4SearchDomain = ipv4SearchDomainList,
                    IPv4Dns = !ipv4Setting.m_oDnsAddress.IsZero() ? ipv4Setting.m_oDnsAddress.ToString() : string.Empty,
                    IsIpv4Static = ipv4Static,
                    IsIpv4LlmnrActive = ipv4IsLlmnrActive,
                    IsIpv4MdnsActive = ipv4IsMdnsActive,
                    IPv6Address = ipv6Address.addr.Length != 0 ? ipv6Address.ToString() : string.Empty,
                    IPv6PrefixLen = ipv6PrefixLen,
                    IPv6Gateway = ipv6Gateway.addr.Length != 0 ? ipv6Gateway.ToString() : string.Empty,
                    IPv6SearchDomain = ipv6SearchDomainList,
                    IPv6Dns = ipv6Setting.m_oDnsAddress.addr.Length != 0 ? ipv6Setting.m_oDnsAddress.ToString() : string.Empty,
                    IsIpv6Static = ipv6Static,
                    IsIpv6LlmnrActive = ipv6IsLlmnrActive,
                    IsIpv6MdnsActive = ipv6IsMdnsActive,

                    // Setting some defaults.
                    MacAddress = new PhysicalAddress(Array.Empty<byte>()),
                    LinkSpeed = 0,
                    IsConnected = true,
                });
            }

            return cipConfigs;
        }

        /// <summary>
        /// Builds the native struct for exactly three ports. Extra list entries are ignored, and a
        /// missing port throws.
        /// </summary>
        private static NativeMethods.NativeMethods.Cip_NetworkConfigs CipConfigToNativeMethods(
            List<NetworkInterface> cipConfigs,
            string hostname,
            IgmpControl igmpControl)
        {
            const uint numOfAddresses = 4;
            var nativeConfigs = new NativeMethods.NativeMethods.Cip_NetworkConfigs();
            var networkConfigs = new NativeMethods.NativeMethods.Cip_NetworkConfig[3];
            for (int i = 0; i < networkConfigs.Length; i++)
            {
                // When names repeat, the first match wins.
                var cipConfig = cipConfigs.Where(x => x.Name == $"lan{i}").FirstOrDefault();
                if (cipConfig != null)
                {
                    // More than four search domains are dropped. Unused slots keep the struct's
                    // default value.
                    var ipv4SearchDomains = new NativeMethods.NativeMethods.String64[numOfAddresses];
                    for (int j = 0; j < numOfAddresses; j++)
                    {
                        if (j < cipConfig.IPv4SearchDomain.Count)
                        {
                            ipv4SearchDomains[j].szValue = cipConfig.IPv4SearchDomain[j];
                        }
                    }

                    var ipv6SearchDomains = new NativeMethods.NativeMethods.String64[numOfAddresses];
                    for (int j = 0; j < numOfAddresses; j++)
                    {
                        if (j < cipConfig.IPv6SearchDomain.Count)
                        {
                            ipv6SearchDomains[j].szValue = cipConfig.IPv6SearchDomain[j];
                        }
                    }

                    // Fixed 16-byte buffers are zero-filled when the field is empty. A parsed IPv4
                    // string copies only 4 bytes into the start of the buffer. Invalid text throws
                    // FormatException.
                    byte[] ipv6Addr = new byte[16];
                    if (!string.IsNullOrEmpty(cipConfig.IPv6Address))
                    {
                        var addressBytes = IPAddress.Parse(cipConfig.IPv6Address).GetAddressBytes();
                        addressBytes.CopyTo(ipv6Addr, 0);
                    }

                    byte[] ipv6Gateway = new byte[16];
                    if (!string.IsNullOrEmpty(cipConfig.IPv6Gateway))
                    {
                        var addressBytes = IPAddress.Parse(cipConfig.IPv6Gateway).GetAddressBytes();
                        addressBytes.CopyTo(ipv6Gateway, 0);
                    }

                    byte[] ipv6Dns = new byte[16];
                    if (!string.IsNullOrEmpty(cipConfig.IPv6Dns))
                    {
                        var addressBytes = IPAddress.Parse(cipConfig.IPv6Dns).GetAddressBytes();
                        addressBytes.CopyTo(ipv6Dns, 0);
                    }

                    // m_bDHCPFound is derived as the inverse of the static flag, not stored
                    // separately in the record.
                    networkConfigs[i].m_oIPv4Settings = new NativeMethods.NativeMethods.IPv4Settings
                    {
                        m_bStatic = cipConfig.IsIpv4Static,
                        m_oAddress = new NativeMethods.NativeMethods.MAddrIP4
                        {
                            addr = ConvertFromIpAddressToInteger(cipConfig.IPv4Address),
                        },
                        m_oSubnetMask = new NativeMethods.NativeMethods.MAddrIP4
                        {
                            addr = ConvertFromIpAddressToInteger(cipConfig.IPv4Netmask),
                        },
                        m_oGateway = new NativeMethods.NativeMethods.MAddrIP4
                        {
                            addr = ConvertFromIpAddressToInteger(cipConfig.IPv4Gateway),
                        },
                        m_oDnsAddress = new NativeMethods.NativeMethods.MAddrIP4
                        {
                            addr = ConvertFromIpAddressToInteger(cipConfig.IPv4Dns),
                        },
                        m_aoSearchDomain = ipv4SearchDomains,
                        m_bDHCPFound = !cipConfig.IsIpv4Static,
                        m_bLLMNR = cipConfig.IsIpv4LlmnrActive,
                        m_bMDNS = cipConfig.IsIpv4MdnsActive,
                    };

                    networkConfigs[i].m_oIPv6Settings = new NativeMethods.NativeMethods.IPv6Settings
                    {
                        m_bStatic = cipConfig.IsIpv6Static,
                        m_oAddress = new NativeMethods.NativeMethods.MAddrIP6
                        {
                            addr = ipv6Addr,
                        },
                        m_uiPrefixLen = cipConfig.IPv6PrefixLen,
                        m_oGateway = new NativeMethods.NativeMethods.MAddrIP6
                        {
                            addr = ipv6Gateway,
                        },
                        m_oDnsAddress = new NativeMethods.NativeMethods.MAddrIP6
                        {
                            addr = ipv6Dns,
                        },
                        m_aoSearchDomain = ipv6SearchDomains,
                        m_bDHCPFound = !cipConfig.IsIpv6Static,
                        m_bLLMNR = cipConfig.IsIpv6LlmnrActive,
                        m_bMDNS = cipConfig.IsIpv6MdnsActive,
                    };
                }
                else
                {
                    // Thrown from the constructor and from WriteAllNetworkSettings alike, so a
                    // caller passing an incomplete list gets an exception, not false.
                    throw new Exception($"Could not find lan{i} in the range of provided interfaces.");
                }
            }

            nativeConfigs.m_aoNetwork = networkConfigs;
            nativeConfigs.m_szHostname.szValue = hostname;
            // Numeric cast back to the native enum, mirroring the cast on read.
            nativeConfigs.m_oIgmpControl = (NativeMethods.NativeMethods.Cip_IgmpControl)igmpControl;

            return nativeConfigs;
        }
    }
}
