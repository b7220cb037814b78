using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace AppClient;

// The AppService API types that the models of this client name: the ones that stand in
// AppService.Controllers are copied from there; the others carry no member, as no code here reads one.

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PtpState
{
    [EnumMember(Value = @"Disabled")]
    Disabled = 1,

    [EnumMember(Value = @"Leader")]
    Leader = 2,

    [EnumMember(Value = @"FollowerNoLeaderFound")]
    FollowerNoLeaderFound = 3,

    [EnumMember(Value = @"FollowerUnlocked")]
    FollowerUnlocked = 4,

    [EnumMember(Value = @"FollowerLockingInReset")]
    FollowerLockingInReset = 5,

    [EnumMember(Value = @"FollowerLockingInProgress")]
    FollowerLockingInProgress = 6,

    [EnumMember(Value = @"FollowerLocked")]
    FollowerLocked = 7,

    [EnumMember(Value = @"ChangeInProgress")]
    ChangeInProgress = 8,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosApiVersion
{
    /// <summary>
    /// NMOS API v1.0
    /// </summary>
    [EnumMember(Value = @"V1.0")]
    V1_0 = 1,

    /// <summary>
    /// NMOS API v1.1
    /// </summary>
    [EnumMember(Value = @"V1.1")]
    V1_1 = 2,

    /// <summary>
    /// NMOS API v1.2
    /// </summary>
    [EnumMember(Value = @"V1.2")]
    V1_2 = 3,

    /// <summary>
    /// NMOS API v1.3
    /// </summary>
    [EnumMember(Value = @"V1.3")]
    V1_3 = 4,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoBandwidthLevel
{
    [EnumMember(Value = @"Low1G")]
    Low1G = 1,

    [EnumMember(Value = @"Medium1G")]
    Medium1G = 2,

    [EnumMember(Value = @"Standard1G")]
    Standard1G = 3,

    [EnumMember(Value = @"Standard10G")]
    Standard10G = 4,

    [EnumMember(Value = @"High10G")]
    High10G = 5,

    [EnumMember(Value = @"Uncompressed")]
    Uncompressed = 6,

    [EnumMember(Value = @"Custom")]
    Custom = 7,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PixelFormat
{
    [EnumMember(Value = @"Undefined")]
    Undefined = 0,

    [EnumMember(Value = @"YUV_8_420")]
    YUV_8_420 = 1,

    [EnumMember(Value = @"YUV_10_420")]
    YUV_10_420 = 2,

    [EnumMember(Value = @"YUV_12_420")]
    YUV_12_420 = 3,

    [EnumMember(Value = @"YUV_8_422")]
    YUV_8_422 = 4,

    [EnumMember(Value = @"YUV_10_422")]
    YUV_10_422 = 5,

    [EnumMember(Value = @"YUV_12_422")]
    YUV_12_422 = 6,

    [EnumMember(Value = @"YUV_8_444")]
    YUV_8_444 = 7,

    [EnumMember(Value = @"YUV_10_444")]
    YUV_10_444 = 8,

    [EnumMember(Value = @"YUV_12_444")]
    YUV_12_444 = 9,

    [EnumMember(Value = @"RGB_8_444")]
    RGB_8_444 = 10,

    [EnumMember(Value = @"RGB_10_444")]
    RGB_10_444 = 11,

    [EnumMember(Value = @"RGB_12_444")]
    RGB_12_444 = 12,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum UsbClassId
{
    [EnumMember(Value = @"Audio")]
    Audio = 1,

    [EnumMember(Value = @"HumanInterfaceDevice")]
    HumanInterfaceDevice = 2,

    [EnumMember(Value = @"Printer")]
    Printer = 3,

    [EnumMember(Value = @"Storage")]
    Storage = 4,

    [EnumMember(Value = @"Composite")]
    Composite = 5,

    [EnumMember(Value = @"Mouse")]
    Mouse = 6,

    [EnumMember(Value = @"Keyboard")]
    Keyboard = 7,

    [EnumMember(Value = @"Digitizer")]
    Digitizer = 8,

    [EnumMember(Value = @"Custom")]
    Custom = 9,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum UsbFamilyId
{
    [EnumMember(Value = @"MouseAndKeyboard")]
    MouseAndKeyboard = 1,

    [EnumMember(Value = @"Storage")]
    Storage = 2,

    [EnumMember(Value = @"Audio")]
    Audio = 3,

    [EnumMember(Value = @"TabletAndTouchscreen")]
    TabletAndTouchscreen = 4,

    [EnumMember(Value = @"Others")]
    Others = 5,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamConnectionStatus
{
    [EnumMember(Value = @"Unused")]
    Unused = 1,

    [EnumMember(Value = @"NotConnected")]
    NotConnected = 2,

    [EnumMember(Value = @"Connected")]
    Connected = 3,

    [EnumMember(Value = @"NmosConnected")]
    NmosConnected = 4,

    [EnumMember(Value = @"ConnectionFailed")]
    ConnectionFailed = 5,

    [EnumMember(Value = @"DisconnectionFailed")]
    DisconnectionFailed = 6,
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ActiveKey
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum AudioConnectorType
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum AudioDataType
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum AudioStreamInputSource
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ConnectionSharingMode
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ConnectionType
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum DeadKey
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum EdidSource
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum HotkeysCombinationRole
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum IoConnectorDirection
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkConnectorId
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkDiscoveryMethod
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkDiscoveryMode
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NetworkLinkStatus
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosHttpProtocol
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosRegistryCommunicationStatus
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum NmosRegistryDiscoveryMethod
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PtpMode
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum PtpPriorityMode
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum ResolutionScan
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum RoutingScheme
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum SourceType
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamSharingMode
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamSignalState
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum StreamType
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum TimeKeepingMethod
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum UsbRule
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoCodec
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoConnectorState
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoConnectorType
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public enum VideoPassThroughStatus
{
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkConnectorStatus
{
    [JsonConstructor]
    public NetworkConnectorStatus()
    {
    }

    [JsonPropertyName("connectorId")]
    public NetworkConnectorId? ConnectorId { get; init; }

    [JsonPropertyName("linkStatus")]
    public NetworkLinkStatus? LinkStatus { get; init; }

    [JsonPropertyName("linkSpeed")]
    [Range(0, int.MaxValue)]
    public int? LinkSpeed { get; init; }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class NetworkInterfaceStatus
{
    [JsonConstructor]
    public NetworkInterfaceStatus()
    {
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
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv4Status
{
    [JsonConstructor]
    public IPv4Status()
    {
    }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv6Status
{
    [JsonConstructor]
    public IPv6Status()
    {
        Addresses = new List<CompleteIPv6Address>();
    }

    [JsonPropertyName("addresses")]
    [Required]
    public List<CompleteIPv6Address> Addresses { get; init; }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class CompleteIPv6Address
{
    /// <example>2001:db8:3333:4444::5555</example>
    [JsonPropertyName("address")]
    [RegularExpression(@"^((([0-9A-Fa-f]{1,4}:){1,6}:)|(([0-9A-Fa-f]{1,4}:){7}))([0-9A-Fa-f]{1,4})$")]
    public string Address { get; init; }

    [JsonPropertyName("prefixLength")]
    [Range(1, 128)]
    public int? PrefixLength { get; init; }

    [JsonConstructor]
    public CompleteIPv6Address()
    {
    }
}
