using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Text.Json.Serialization;
using FrameworkExt;
using SignalR.Attributes;

namespace AppService.Controllers;

[SignalRPublicName("status.network.connector")]
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkConnectorStatusWithInterfaceIds : IEquatable<NetworkConnectorStatusWithInterfaceIds>
{
    [JsonConstructor]
    public NetworkConnectorStatusWithInterfaceIds()
    {
    }

    public NetworkConnectorStatusWithInterfaceIds(List<string> interfaceIds, NetworkConnectorStatus status)
    {
        Status = status;
        InterfaceIds = interfaceIds;
    }

    [JsonPropertyName("status")]
    public NetworkConnectorStatus Status { get; init; }

    [JsonPropertyName("interfaceIds")]
    public List<string> InterfaceIds { get; init; }

    public override bool Equals(object other)
    {
        return Equals(other as NetworkConnectorStatusWithInterfaceIds);
    }

    public bool Equals(NetworkConnectorStatusWithInterfaceIds other)
    {
        return other is not null && (ReferenceEquals(other, this) || (Status is null ? ReferenceEquals(Status, other.Status) : Status.Equals(other.Status)) && (InterfaceIds is null || other.InterfaceIds is null ? ReferenceEquals(InterfaceIds, other.InterfaceIds) : InterfaceIds.ContentEqual(other.InterfaceIds)));
    }

    public override int GetHashCode()
    {
        return Status?.GetHashCode() ?? 0;
    }

    public override string ToString()
    {
        return $"{{ {nameof(Status)} = {Status}, {nameof(InterfaceIds)} = [{string.Join(',', InterfaceIds ?? Enumerable.Empty<string>())}] }}";
    }
}


[SignalRPublicName("status.network.global")]
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkStatus : IEquatable<NetworkStatus>
{
    [JsonConstructor]
    public NetworkStatus()
    {
    }

    public NetworkStatus(List<NetworkConnectorId> connectorsStatus, string hostName, SfpModuleSpeed? sfpModuleSpeed)
    {
        HostName = hostName;
        SfpModuleSpeed = sfpModuleSpeed;
        ConnectorsStatus = connectorsStatus;
    }

    [JsonPropertyName("hostName")]
    public string HostName { get; init; }

    [JsonPropertyName("sfpModuleSpeed")]
    public SfpModuleSpeed? SfpModuleSpeed { get; init; }

    [JsonPropertyName("connectorsStatus")]
    public List<NetworkConnectorId> ConnectorsStatus { get; init; }

    public override bool Equals(object other)
    {
        return Equals(other as NetworkStatus);
    }

    public bool Equals(NetworkStatus other)
    {
        return other is not null && (ReferenceEquals(other, this) || HostName == other.HostName && SfpModuleSpeed == other.SfpModuleSpeed && (ConnectorsStatus is not null && other.ConnectorsStatus is not null ? ConnectorsStatus.ContentEqual(other.ConnectorsStatus) : ReferenceEquals(ConnectorsStatus, other.ConnectorsStatus)));
    }

    public override int GetHashCode()
    {
        return HostName?.GetHashCode() ?? 0;
    }

    public override string ToString()
    {
        return $"{{ {nameof(HostName)} = {HostName} }}";
    }
}


[SignalRPublicName("status.network.interface")]
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkInterfaceStatus : IEquatable<NetworkInterfaceStatus>
{
    [JsonConstructor]
    public NetworkInterfaceStatus()
    {
    }

    public NetworkInterfaceStatus(NetworkConnectorId? connectorId, List<string> dnsServers, IPv4Status ipv4Status, IPv6Status ipv6Status, int? mtu, string name, string physicalAddress)
    {
        Name = name;
        PhysicalAddress = physicalAddress;
        ConnectorId = connectorId;
        Ipv4Status = ipv4Status;
        Ipv6Status = ipv6Status;
        DnsServers = dnsServers;
        Mtu = mtu;
    }

    [JsonPropertyName("name")]
    public string Name { get; init; }

    [JsonPropertyName("physicalAddress")]
    [RegularExpression("^([0-9A-Fa-f]{2}[:-]){5}([0-9A-Fa-f]{2})$")]
    public string PhysicalAddress { get; init; }

    [JsonPropertyName("connectorId")]
    public NetworkConnectorId? ConnectorId { get; init; }

    [JsonPropertyName("ipv4Status")]
    public IPv4Status Ipv4Status { get; init; }

    [JsonPropertyName("ipv6Status")]
    public IPv6Status Ipv6Status { get; init; }

    [JsonPropertyName("dnsServers")]
    public List<string> DnsServers { get; init; }

    [JsonPropertyName("mtu")]
    [Range(68, int.MaxValue)]
    public int? Mtu { get; init; }

    public override bool Equals(object other)
    {
        return Equals(other as NetworkInterfaceStatus);
    }

    public bool Equals(NetworkInterfaceStatus other)
    {
        return other is not null && (ReferenceEquals(other, this) || Name == other.Name && ConnectorId == other.ConnectorId && PhysicalAddress == other.PhysicalAddress && Mtu == other.Mtu && (Ipv4Status is not null && other.Ipv4Status is not null ? Ipv4Status.Equals(other.Ipv4Status) : ReferenceEquals(Ipv4Status, other.Ipv4Status)) && (Ipv6Status is not null && other.Ipv6Status is not null ? Ipv6Status.Equals(other.Ipv6Status) : ReferenceEquals(Ipv6Status, other.Ipv6Status)) && (DnsServers is not null && other.DnsServers is not null ? DnsServers.ContentEqual(other.DnsServers) : (DnsServers is null) == (other.DnsServers is null)));
    }

    public override int GetHashCode()
    {
        return (Name, ConnectorId).GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(ConnectorId)} = {ConnectorId}, {nameof(Name)} = {Name}, {nameof(PhysicalAddress)} = {PhysicalAddress}, {nameof(Mtu)} = {Mtu}, {nameof(DnsServers)} = [{string.Join(", ", DnsServers ?? Enumerable.Empty<string>())}], {nameof(Ipv4Status)} = {Ipv4Status?.ToString() ?? "(null)"}, {nameof(Ipv6Status)} = {Ipv6Status?.ToString() ?? "(null)"} }}";
    }
}


[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkConnectorStatus : IEquatable<NetworkConnectorStatus>
{
    [JsonConstructor]
    public NetworkConnectorStatus()
    {
    }

    public NetworkConnectorStatus(NetworkConnectorId? connectorId, int? linkSpeed, NetworkLinkStatus? linkStatus)
    {
        ConnectorId = connectorId;
        LinkStatus = linkStatus;
        LinkSpeed = linkSpeed;
    }

    [JsonPropertyName("connectorId")]
    public NetworkConnectorId? ConnectorId { get; init; }

    [JsonPropertyName("linkStatus")]
    public NetworkLinkStatus? LinkStatus { get; init; }

    [JsonPropertyName("linkSpeed")]
    [Range(0, int.MaxValue)]
    public int? LinkSpeed { get; init; }

    public override bool Equals(object other)
    {
        return Equals(other as NetworkConnectorStatus);
    }

    public bool Equals(NetworkConnectorStatus other)
    {
        return other is not null && (ReferenceEquals(other, this) || LinkStatus == other.LinkStatus && ConnectorId == other.ConnectorId && (LinkStatus == NetworkLinkStatus.Down || LinkSpeed == other.LinkSpeed));
    }

    public override int GetHashCode()
    {
        return (LinkStatus, ConnectorId).GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(ConnectorId)} = {ConnectorId}, {nameof(LinkStatus)} = {LinkStatus}{(LinkStatus == NetworkLinkStatus.Up ? $", {nameof(LinkSpeed)} = {LinkSpeed}" : string.Empty)} }}";
    }
}


[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkConnectorStatusDetails
{
    [JsonConstructor]
    public NetworkConnectorStatusDetails()
    {
    }

    public NetworkConnectorStatusDetails(NetworkConnectorStatus connectorStatus, IDictionary<string, NetworkInterfaceStatus> interfaces)
    {
        ConnectorStatus = connectorStatus;
        Interfaces = interfaces;
    }

    [JsonPropertyName("connectorStatus")]
    public NetworkConnectorStatus ConnectorStatus { get; init; }

    [JsonPropertyName("interfaces")]
    public IDictionary<string, NetworkInterfaceStatus> Interfaces { get; init; }
}


[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkStatusDetails : IEquatable<NetworkStatusDetails>
{
    [JsonConstructor]
    public NetworkStatusDetails()
    {
    }

    public NetworkStatusDetails(IDictionary<string, NetworkConnectorStatusDetails> connectors, string hostName, SfpModuleSpeed? sfpModuleSpeed)
    {
        HostName = hostName;
        SfpModuleSpeed = sfpModuleSpeed;
        Connectors = connectors;
    }

    [JsonPropertyName("hostName")]
    public string HostName { get; init; }

    [JsonPropertyName("sfpModuleSpeed")]
    public SfpModuleSpeed? SfpModuleSpeed { get; init; }

    [JsonPropertyName("connectors")]
    public IDictionary<string, NetworkConnectorStatusDetails> Connectors { get; init; }

    public override bool Equals(object other)
    {
        return Equals(other as NetworkStatusDetails);
    }

    public bool Equals(NetworkStatusDetails other)
    {
        return other is not null && (ReferenceEquals(other, this) || HostName == other.HostName && (Connectors is not null && other.Connectors is not null ? Connectors.ContentEqual(other.Connectors) : ReferenceEquals(Connectors, other.Connectors)));
    }

    public override int GetHashCode()
    {
        return HostName?.GetHashCode() ?? 0;
    }

    public override string ToString()
    {
        return $"{{ {nameof(HostName)} = {HostName}, {nameof(Connectors)} = [{(Connectors is null ? string.Empty : string.Join(',', Connectors.Select(pair => $"[{pair.Key}] = {pair.Value}")))}] }}";
    }
}


[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv6Settings : IEquatable<IPv6Settings>
{
    [JsonConstructor]
    public IPv6Settings()
    {
    }

    public IPv6Settings(string address, AssignmentMethod addressAssignmentMethod, List<string> dnsServers, string gateway, int? prefixLength)
    {
        AddressAssignmentMethod = addressAssignmentMethod;
        Address = address;
        PrefixLength = prefixLength;
        Gateway = gateway;
        DnsServers = dnsServers;
    }

    [JsonPropertyName("addressAssignmentMethod")]
    public AssignmentMethod AddressAssignmentMethod { get; init; }

    [JsonPropertyName("address")]
    [RegularExpression("^(([0-9A-Fa-f]{1,4}:){7}[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,6}:[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,5}(:[0-9A-Fa-f]{1,4}){1,2}|([0-9A-Fa-f]{1,4}:){1,4}(:[0-9A-Fa-f]{1,4}){1,3}|([0-9A-Fa-f]{1,4}:){1,3}(:[0-9A-Fa-f]{1,4}){1,4}|([0-9A-Fa-f]{1,4}:){1,2}(:[0-9A-Fa-f]{1,4}){1,5}|[0-9A-Fa-f]{1,4}:(:[0-9A-Fa-f]{1,4}){1,6}|:(:[0-9A-Fa-f]{1,4}){1,7})$")]
    public string Address { get; init; }

    [JsonPropertyName("prefixLength")]
    [Range(1, 128)]
    public int? PrefixLength { get; init; }

    [JsonPropertyName("gateway")]
    [RegularExpression("^(([0-9A-Fa-f]{1,4}:){7}[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,6}:[0-9A-Fa-f]{1,4}|([0-9A-Fa-f]{1,4}:){1,5}(:[0-9A-Fa-f]{1,4}){1,2}|([0-9A-Fa-f]{1,4}:){1,4}(:[0-9A-Fa-f]{1,4}){1,3}|([0-9A-Fa-f]{1,4}:){1,3}(:[0-9A-Fa-f]{1,4}){1,4}|([0-9A-Fa-f]{1,4}:){1,2}(:[0-9A-Fa-f]{1,4}){1,5}|[0-9A-Fa-f]{1,4}:(:[0-9A-Fa-f]{1,4}){1,6}|:(:[0-9A-Fa-f]{1,4}){1,7})$")]
    public string Gateway { get; init; }

    [JsonPropertyName("dnsServers")]
    public List<string> DnsServers { get; init; }

    public override bool Equals(object other)
    {
        return Equals(other as IPv6Settings);
    }

    public bool Equals(IPv6Settings other)
    {
        bool equal = other is not null && (ReferenceEquals(other, this) || other.AddressAssignmentMethod == AddressAssignmentMethod);
        if (equal && AddressAssignmentMethod == AssignmentMethod.Automatic)
        {
            return true;
        }

        equal = equal && other.Address == Address && other.PrefixLength == PrefixLength && other.Gateway == Gateway;
        if (equal)
        {
            equal = other.DnsServers is not null && DnsServers is not null ? DnsServers.ContentEqual(other.DnsServers) : ReferenceEquals(other.DnsServers, DnsServers);
        }

        return equal;
    }

    public override int GetHashCode()
    {
        return AddressAssignmentMethod == AssignmentMethod.Automatic ? AddressAssignmentMethod.GetHashCode() : (AddressAssignmentMethod, Address, PrefixLength, Gateway).GetHashCode();
    }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append($"{{ {nameof(AddressAssignmentMethod)} = {AddressAssignmentMethod}");
        if (AddressAssignmentMethod == AssignmentMethod.Manual)
        {
            stringBuilder.Append($", {nameof(Address)} = {Address}, {nameof(PrefixLength)} = {PrefixLength}");
            stringBuilder.Append($", {nameof(Gateway)} = {Gateway}, {nameof(DnsServers)} = [");
            stringBuilder.Append(string.Join(',', DnsServers ?? Enumerable.Empty<string>()));
            stringBuilder.Append(']');
        }

        stringBuilder.Append(" }");
        return stringBuilder.ToString();
    }
}


[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv6Status : IEquatable<IPv6Status>
{
    [JsonConstructor]
    public IPv6Status()
    {
        Addresses = new List<CompleteIPv6Address>();
    }

    public IPv6Status(List<CompleteIPv6Address> addresses)
    {
        Addresses = addresses;
    }

    [JsonPropertyName("addresses")]
    [Required]
    public List<CompleteIPv6Address> Addresses { get; init; }

    public override bool Equals(object other)
    {
        return Equals(other as IPv6Status);
    }

    public bool Equals(IPv6Status other)
    {
        return other is not null && (ReferenceEquals(other, this) || other.Addresses.ContentEqual(Addresses));
    }

    public override int GetHashCode()
    {
        HashCodeBuilder hashCodeBuilder = new HashCodeBuilder(0);
        hashCodeBuilder.Add(Addresses);
        return hashCodeBuilder.GetHashCode();
    }

    public override string ToString()
    {
        return $"{{ {nameof(Addresses)} = [{string.Join(',', Addresses ?? Enumerable.Empty<CompleteIPv6Address>())}] }}";
    }
}
