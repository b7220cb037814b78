/*
 * Flattens one named ethernet interface configuration into a single record published under a
 * SignalR name, with the constructor copying each setting from the source configuration. The only
 * conversion is link-local, whose YAML nodes become plain strings. Match is never filled by the
 * constructor and stays null unless an initializer sets it.
 */
using System.Collections.Generic;
using System.Linq;
using YamlDotNet.RepresentationModel;

namespace AppService.Network;

/// <summary>
/// This type is just a JSON serializable version of <see cref="AppService.Network.EthernetInterfaceConfig"/>
/// That I can use to bridge data type between SignalR and YAML parsing
/// </summary>
[SignalR.Attributes.SignalRPublicName("internal.settings.network.interface")]
public record EthernetInterfaceConfigJsonSerializable
{
    public EthernetInterfaceConfigJsonSerializable(string interfaceName, EthernetInterfaceConfig configuration)
    {
        // The interface name comes from the caller, not from the configuration object.
        Name = interfaceName;
        Dhcp4 = configuration.Dhcp4;
        Dhcp6 = configuration.Dhcp6;
        AcceptRa = configuration.AcceptRa;
        DhcpIdentifier = configuration.DhcpIdentifier;
        Addresses = configuration.Addresses;
        Nameservers = configuration.Nameservers;
        Routes = configuration.Routes;
        Mtu = configuration.Mtu;
        Dhcp4Overrides = configuration.Dhcp4Overrides;
        Dhcp6Overrides = configuration.Dhcp6Overrides;

        // When link-local is absent, LinkLocal stays null rather than becoming an empty list.
        if (configuration?.LinkLocal is not null)
        {
            // Each node is cast to a scalar and its text is taken, so a sequence or mapping entry
            // throws InvalidCastException; nodes ipv4 and ipv6 become the strings "ipv4" and
            // "ipv6".
            var linkLocal = configuration.LinkLocal.Select(o => ((YamlScalarNode)o).Value).ToList();
            LinkLocal = linkLocal;
        }
    }

    public string Name { get; init; }
    public bool? Dhcp4 { get; init; }
    public bool? Dhcp6 { get; init; }
    public string DhcpIdentifier { get; init; }
    public bool? AcceptRa { get; init; }
    public List<string> Addresses { get; init; }
    public NameServers Nameservers { get; init; }
    public List<RouteConfig> Routes { get; init; }
    public string Mtu { get; init; }
    public DhcpOverrides Dhcp4Overrides { get; init; }
    public DhcpOverrides Dhcp6Overrides { get; init; }
    public Dictionary<string, string> Match { get; init; }
    public List<string> LinkLocal { get; init; }
}
