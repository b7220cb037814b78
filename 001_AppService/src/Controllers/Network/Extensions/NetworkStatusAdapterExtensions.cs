/*
 * Turns internal Ethernet status into public status DTOs. There is one DTO per interface, and one
 * connector-level DTO that aggregates a dictionary of interfaces keyed by internal name. Interface
 * names are converted with PublicInterfaceNameUtils.ToPublic in both.
 */
using FrameworkExt;
// ReSharper disable once CheckNamespace

namespace AppService.Controllers.Network.Extensions;

public static class NetworkStatusAdapterExtensions
{
    public static NetworkInterfaceStatus ToDTO(this InternalTypes.Network.EthernetInterfaceStatus interfaceStatus, string interfaceName, NetworkConnectorId connectorId) =>
        new()
        {
            Name = PublicInterfaceNameUtils.ToPublic(interfaceName),
            ConnectorId = connectorId,
            Ipv4Status = interfaceStatus.IPv4Address?.Address != null ? new IPv4Status(interfaceStatus.IPv4Address.Address, interfaceStatus.Ipv4Gateway, interfaceStatus.IPv4Address.NetMask) : null,
            Ipv6Status = !interfaceStatus.IPv6Addresses.IsNullOrEmpty() ? new IPv6Status(RestIPv6Address(interfaceStatus.IPv6Addresses)) : null,
            PhysicalAddress = interfaceStatus.PhysicalAddress.Replace(':', '-').ToUpper(),
            Mtu = interfaceStatus.MTU,
            DnsServers = interfaceStatus.DnsAddresses.ToList()
        };

    public static NetworkConnectorStatusWithInterfaceIds ToDTO(this Dictionary<string, InternalTypes.Network.EthernetInterfaceStatus> ethernetInterfaceStatuses, NetworkConnectorId connectorId)
    {
        int linkSpeedInMb = -1;
        System.Net.NetworkInformation.OperationalStatus operationalStatus = System.Net.NetworkInformation.OperationalStatus.Down;

        // If any interface key contains "Media", only those interfaces are used for link speed and
        // state; otherwise every interface is used.
        var ethernetControlInterfaceStatuses = !ethernetInterfaceStatuses.Any(x => x.Key.Contains("Media")) ?
            ethernetInterfaceStatuses.Values : ethernetInterfaceStatuses.Where(x => x.Key.Contains("Media")).Select(x => x.Value);
        foreach (var interfaceStatus in ethernetControlInterfaceStatuses)
        {
            // The first interface with a parsable LinkSpeed sets both the speed and the status,
            // for example "1000" gives 1000. A speed outside the int range stores -1, so the
            // search continues and a later interface can overwrite both values. If no speed
            // parses, the result is -1 and Down.
            if (linkSpeedInMb < 0 && long.TryParse(interfaceStatus.LinkSpeed, out var currentSpeed))
            {
                linkSpeedInMb = currentSpeed > int.MaxValue || currentSpeed < int.MinValue ? -1 : (int)currentSpeed;
                operationalStatus = interfaceStatus.OperationalStatus;
            }
        }

        return new NetworkConnectorStatusWithInterfaceIds
        {
            Status = new NetworkConnectorStatus(connectorId, linkSpeedInMb, NetToDTO(operationalStatus)),
            InterfaceIds = ethernetInterfaceStatuses.Keys.Select(PublicInterfaceNameUtils.ToPublic).ToList()
        };
    }
    private static List<CompleteIPv6Address> RestIPv6Address(IEnumerable<InternalTypes.Network.IPv6Address> ipv6Status) =>
        ipv6Status.Select(i => new CompleteIPv6Address(i.Address, i.PrefixLength)).ToList();

    /// <summary>
    /// Only Up maps to Up; every other status, including null, is reported as Down.
    /// </summary>
    private static NetworkLinkStatus NetToDTO(System.Net.NetworkInformation.OperationalStatus? operationalStatus) =>
        operationalStatus switch
        {
            System.Net.NetworkInformation.OperationalStatus.Up => NetworkLinkStatus.Up,
            _ => NetworkLinkStatus.Down,
        };
}
