/*
 * Holds one Ethernet interface's settings as parsed from netplan-style YAML, gives them value
 * equality, and turns them into a ConvertIP NetworkInterface for a named interface. Equals
 * compares lists by content, while GetHashCode uses only a subset of the fields. ToCipDto splits
 * each address at '/' and picks the first IPv4 and first IPv6 entry. It then derives netmask,
 * prefix length, gateways, DNS and search domains from those entries, the routes and the name
 * servers.
 */
using System.Net.NetworkInformation;
using ConvertIP.Types;
using FrameworkExt;
using InternalTypes.Network;
using YamlDotNet.RepresentationModel;

namespace AppService.Network;

public sealed record EthernetInterfaceConfig
{
    public bool? Dhcp4 { get; init; }

    public bool? Dhcp6 { get; init; }

    /// <summary>
    /// Stays "mac" unless the configuration sets another value.
    /// </summary>
    public string? DhcpIdentifier { get; init; } = "mac";

    public bool? AcceptRa { get; init; }

    public List<string>? Addresses { get; init; }

    public NameServers? Nameservers { get; init; }

    public List<RouteConfig>? Routes { get; init; }

    public string? Mtu { get; init; }

    /// <summary>DHCPv4 doesn't provide a way to override Use* settings (i.e. UseDNS, UseNTP) when
    /// using networkd as a DHCP client, so we provide them in the configuration on
    /// a per interface basis.</summary>
    public DhcpOverrides? Dhcp4Overrides { get; init; }

    /// <summary>DHCPv6 doesn't provide a way to override Use* settings (i.e. UseDNS, UseNTP) when
    /// using networkd as a DHCP client, so we provide them in the configuration on
    /// a per interface basis.</summary>
    public DhcpOverrides? Dhcp6Overrides { get; init; }

    public YamlSequenceNode? LinkLocal { get; init; }

    /// <summary>
    /// Structural equality
    /// </summary>
    public bool Equals(EthernetInterfaceConfig? other)
    {
        if (other is null) return false;
        // Nameservers uses its own Equals when non-null and otherwise both must be null. Routes
        // and LinkLocal are compared by content only when both sides are non-null; LinkLocal nodes
        // are turned into lists first.
        return Dhcp4 == other.Dhcp4
            && Dhcp6 == other.Dhcp6
            && AcceptRa == other.AcceptRa
            && DhcpIdentifier == other.DhcpIdentifier
            && Dhcp4Overrides == other.Dhcp4Overrides
            && Dhcp6Overrides == other.Dhcp6Overrides
            && Mtu == other.Mtu
            && Addresses.ContentEqual(other.Addresses)
            && (Nameservers?.Equals(other.Nameservers) ?? Nameservers == other.Nameservers)
            && (Routes is null || other.Routes is null ? Routes == other.Routes : Routes.ContentEqual(other.Routes))
            && (LinkLocal is null || other.LinkLocal is null ? LinkLocal == other.LinkLocal : LinkLocal.ToList().ContentEqual(other.LinkLocal.ToList()));
    }

    public override int GetHashCode()
    {
        // XOR over distinct address hashes ignores order, and Distinct keeps duplicate pairs from
        // cancelling out; routes, MTU, overrides and the remaining fields do not affect the hash.
        return (Dhcp4, Dhcp6, Addresses?.Distinct().Aggregate(0, (h, a) => h ^ (a?.GetHashCode() ?? 0)) ?? 0, Nameservers).GetHashCode();
    }

    public override string ToString()
    {
        return $"{nameof(EthernetInterfaceConfig)} {{ {nameof(Dhcp4)} = {Dhcp4}, {nameof(Dhcp6)} = {Dhcp6}, {nameof(AcceptRa)} = {AcceptRa}, {nameof(DhcpIdentifier)} = {DhcpIdentifier}, "
            + $"{nameof(Addresses)} = {(Addresses == null ? string.Empty : "[" + string.Join(",", Addresses) + "]")}, {nameof(Nameservers)} = {Nameservers}, "
            + $"{nameof(Routes)} = {(Routes == null ? string.Empty : "[" + string.Join(",", Routes) + "]")}, {nameof(Mtu)} = {Mtu}, "
            + $"{nameof(Dhcp4Overrides)} = {Dhcp4Overrides}, {nameof(Dhcp6Overrides)} = {Dhcp6Overrides}, {nameof(LinkLocal)} = {LinkLocal} }}";
    }

    internal ConvertIP.Types.NetworkInterface ToCipDto(string interfaceName)
    {
        var staticAddresses = Addresses?.Select(x  =>
        {
            if (!x.Contains('/')) return (x, "24");
            return (x[..x.IndexOf("/")], x[(x.IndexOf("/") + 1)..]);
        }).ToList();

        // A '.' marks IPv4 and a ':' marks IPv6; only the first match of each kind is used.
        var ipv4static = staticAddresses?.FirstOrDefault(x => x.Item1.Contains('.'));
        var ipv6static = staticAddresses?.FirstOrDefault(x => x.Item1.Contains(':'));

        // A null Dhcp4 yields false, so the interface counts as static only when DHCPv4 is
        // explicitly off.
        var isIpv4Static = (!Dhcp4) ?? false;
        
        var v4subnetmask = IPv4Address.GetNetmaskFromPrefixLen(ipv4static?.Item2);

        // True whenever any IPv6 address is listed, whether or not it carried a '/'.
        var properIpv6Slash = ipv6static != null;
        // If the prefix is missing or not numeric, TryParse fails and IPv6PrefixLen becomes 0.
        var ipv6prefixlen = uint.TryParse(ipv6static?.Item2, out var ipv6prefixLenNum);

        // The IPv4 gateway is the first route to "default" through a dotted address, and the IPv6
        // gateway is the first route to "::/0".
        var v4Routes = Routes?.FirstOrDefault(route => route.To == "default" && route.Via.Contains('.'));
        var v6Routes = Routes?.FirstOrDefault(route => route.To == "::/0" && route.Via.Contains(':'));

        // Search entries are split by '.' or ':', with at most four per family; an entry with
        // neither character lands in neither list.
        var nameserversSearch = Nameservers?.Search?.Where(search => search.Contains('.')).Take(4).ToList(); 
        var ipv6Nameservers = Nameservers?.Search?.Where(search => search.Contains(':')).Take(4).ToList(); 

        var ipv4Name = Nameservers?.Addresses?.FirstOrDefault(addr => addr.Contains('.'));
        var ipv6Name = Nameservers?.Addresses?.FirstOrDefault(addr => addr.Contains(':'));

        var result = new ConvertIP.Types.NetworkInterface 
        {
            Name = interfaceName,

            IPv4Enabled = !string.IsNullOrEmpty(ipv4static?.Item1),
            IPv4Address = ipv4static?.Item1 ?? string.Empty,
            IPv4Netmask = v4subnetmask ?? string.Empty,
            IPv4Gateway = v4Routes?.Via ?? string.Empty,
            IPv4Dns = ipv4Name ?? string.Empty,
            IPv4SearchDomain = nameserversSearch ?? new (),
            IsIpv4Static = isIpv4Static,

            IPv6Enabled = !string.IsNullOrEmpty(ipv6static?.Item1),
            IPv6Address = ipv6static?.Item1 ?? string.Empty,
            IPv6PrefixLen = (uint)(ipv6prefixlen ? ipv6prefixLenNum : 0),
            IPv6Gateway = v6Routes?.Via ?? string.Empty,
            IPv6Dns = ipv6Name ?? string.Empty,
            IPv6SearchDomain = ipv6Nameservers ?? new (),
            IsIpv6Static = properIpv6Slash,

            IsConnected = true,

            MacAddress = new PhysicalAddress(Array.Empty<byte>()),
            LinkSpeed = 0,
            IsIpv4LlmnrActive = default,
            IsIpv4MdnsActive = default,
            IsIpv6LlmnrActive = default,
            IsIpv6MdnsActive = default,
        };

        return result;
    }
}
