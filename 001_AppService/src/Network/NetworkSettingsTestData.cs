/*
 * Static fixture values for two interfaces, "eth1" and "eth2", each given twice: as a
 * NetworkInterfaceSettings object and as an EthernetInterfaceConfig object whose values line up
 * with it. The Eth1 pair is fully automatic, and the Eth2 pair shows how a manual IPv6 address
 * appears in the config form. Because the fields are static readonly, only the references are
 * fixed, so every user of this class shares the same mutable objects.
 */
using System.Collections.Generic;
using AppService.Controllers;
using InternalTypes.Device;
using YamlDotNet.RepresentationModel;

namespace AppService.Network;

public class NetworkSettingsTestData
{
    /// <summary>
    /// The Name of each settings object is set from these constants, so the names stay in step.
    /// </summary>
    public const string Eth1Name = "eth1";
    public const string Eth2Name = "eth2";
    
    /// <summary>
    /// Both address families are automatic, which appears in Eth1Config as Dhcp4 and Dhcp6 set to
    /// true with AcceptRa on.
    /// </summary>
    public static readonly NetworkInterfaceSettings Eth1NetworkSettings = new()
    {
        Ipv4 = new IPv4Settings()
        {
            AddressAssignmentMethod = AssignmentMethod.Automatic
        },
        Ipv6 = new IPv6Settings()
        {
            AddressAssignmentMethod = AssignmentMethod.Automatic
        },
        SearchDomains = new List<string>(){"192.168.1.1", "fe90::1"},
        Mtu = 1500,
        Name = Eth1Name
    };
    
    /// <summary>
    /// IPv4 stays automatic while IPv6 is manual, with a fixed address and a 64-bit prefix.
    /// </summary>
    public static readonly NetworkInterfaceSettings Eth2NetworkSettings = new()
    {
        Ipv4 = new IPv4Settings()
        {
            AddressAssignmentMethod = AssignmentMethod.Automatic,
        },
        Ipv6 = new IPv6Settings()
        {
            AddressAssignmentMethod = AssignmentMethod.Manual,
            Address = "fdea:dbee:fdea:d192::168:154:1",
            PrefixLength = 64,
        },
        SearchDomains = new List<string>(){"192.168.1.1", "fe90::1"},
        Mtu = 1500,
        Name = Eth2Name
    };

    /// <summary>
    /// The MTU is held here as the string "1500" rather than an int, link-local is a YAML sequence
    /// node, and both DHCP overrides carry route metric 65535.
    /// </summary>
    public static readonly EthernetInterfaceConfig Eth1Config = new()
    {
        Dhcp4 = true,
        Dhcp6 = true,
        AcceptRa = true,
        DhcpIdentifier = "mac",
        Nameservers = new NameServers()
        {
            Search = new List<string>(){"192.168.1.1", "fe90::1"},
        },
        LinkLocal = new YamlSequenceNode(new YamlNode[]{"ipv4", "ipv6"}),
        Mtu = "1500",
        Dhcp4Overrides = new DhcpOverrides{UseNtp = true, RouteMetric = 65535},
        Dhcp6Overrides = new DhcpOverrides{UseNtp = true, RouteMetric = 65535}
    };

    /// <summary>
    /// The manual IPv6 setup appears as Dhcp6 and AcceptRa false, with the address and prefix
    /// joined as "address/64", and Dhcp6Overrides also turns off UseDns and UseDomains.
    /// </summary>
    public static readonly EthernetInterfaceConfig Eth2Config = new()
    {
        Dhcp6 = false,
        Dhcp4 = true,
        AcceptRa = false,
        DhcpIdentifier = "mac",
        Addresses = new List<string>(){"fdea:dbee:fdea:d192::168:154:1/64"},
        Nameservers = new NameServers()
        {
            Search = new List<string>(){"192.168.1.1", "fe90::1"},
        },
        LinkLocal = new YamlSequenceNode(new YamlNode[]{"ipv4", "ipv6"}),
        Mtu = "1500",
        Dhcp4Overrides = new DhcpOverrides{UseNtp = true, RouteMetric = 65535},
        Dhcp6Overrides = new DhcpOverrides{UseNtp = true, UseDns = false, UseDomains = false, RouteMetric = 65535}
    };
}
