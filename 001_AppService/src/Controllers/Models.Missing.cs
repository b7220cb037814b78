// App API models that the controllers, adapters and mapping profiles name and that no generated
// file holds (the AppClient of 014 holds the same models).
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using FrameworkExt;

namespace AppService.Controllers;

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class ActiveStatus : IEquatable<ActiveStatus>
{
    [JsonConstructor]
    public ActiveStatus()
    {
    }

    public ActiveStatus(bool isActive)
    {
        IsActive = isActive;
    }

    /// <summary>
    /// Whether the interface is active
    /// </summary>
    [JsonPropertyName("isActive")]
    public bool IsActive { get; init; }

    public override bool Equals(object other) => Equals(other as ActiveStatus);

    public bool Equals(ActiveStatus other) => other is not null && (ReferenceEquals(other, this) || other.IsActive == IsActive);

    public override int GetHashCode() => IsActive.GetHashCode();

    public override string ToString() => $"{{ {nameof(IsActive)} = {IsActive} }}";
}

/// <summary>
/// Represents the video pass through status
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class VideoPassThroughStatusValue : IEquatable<VideoPassThroughStatusValue>
{
    [JsonConstructor]
    public VideoPassThroughStatusValue()
    {
    }

    public VideoPassThroughStatusValue(VideoPassThroughStatus value)
    {
        Value = value;
    }

    /// <summary>
    /// The current video pass through status
    /// </summary>
    [JsonPropertyName("value")]
    public VideoPassThroughStatus Value { get; init; }

    public override bool Equals(object other) => Equals(other as VideoPassThroughStatusValue);

    public bool Equals(VideoPassThroughStatusValue other) => other is not null && (ReferenceEquals(other, this) || other.Value == Value);

    public override int GetHashCode() => Value.GetHashCode();

    public override string ToString() => $"{{ {nameof(Value)} = {Value} }}";
}

/// <summary>
/// A PSK identifier and its pre-shared key.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class PskIdAndPsk : IEquatable<PskIdAndPsk>
{
    [JsonConstructor]
    public PskIdAndPsk()
    {
    }

    public PskIdAndPsk(string id, string psk)
    {
        Id = id;
        Psk = psk;
    }

    /// <summary>
    /// A PSK identifier.
    /// </summary>
    [JsonPropertyName("id")]
    [Required(AllowEmptyStrings = true)]
    [StringLength(16, MinimumLength = 1)]
    public string Id { get; init; }

    /// <summary>
    /// The ASCII hex encoded pre-shared key.
    /// Note: The key will only be returned for writeonly/security_admin.
    /// </summary>
    [JsonPropertyName("psk")]
    [StringLength(32, MinimumLength = 32)]
    public string Psk { get; init; }

    public override bool Equals(object other) => Equals(other as PskIdAndPsk);

    public bool Equals(PskIdAndPsk other) => other is not null && (ReferenceEquals(other, this) || other.Id == Id && other.Psk == Psk);

    public override int GetHashCode() => (Id, Psk).GetHashCode();

    // The key itself is never written out.
    public override string ToString() => $"{{ {nameof(Id)} = {Id} }}";
}

/// <summary>
/// A PSK identifier and stream type.
/// </summary>
[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class StreamToEncrypt : IEquatable<StreamToEncrypt>
{
    [JsonConstructor]
    public StreamToEncrypt()
    {
    }

    public StreamToEncrypt(string id, StreamType streamType)
    {
        Id = id;
        StreamType = streamType;
    }

    /// <summary>
    /// A PSK identifier.
    /// </summary>
    [JsonPropertyName("id")]
    [Required(AllowEmptyStrings = true)]
    [StringLength(16, MinimumLength = 1)]
    public string Id { get; init; }

    /// <summary>
    /// The stream type to encrypt.
    /// </summary>
    [JsonPropertyName("streamType")]
    public StreamType StreamType { get; init; }

    public override bool Equals(object other) => Equals(other as StreamToEncrypt);

    public bool Equals(StreamToEncrypt other) => other is not null && (ReferenceEquals(other, this) || other.Id == Id && other.StreamType == StreamType);

    public override int GetHashCode() => (Id, StreamType).GetHashCode();

    public override string ToString() => $"{{ {nameof(Id)} = {Id}, {nameof(StreamType)} = {StreamType} }}";
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class KeyboardCode : IEquatable<KeyboardCode>
{
    [JsonConstructor]
    public KeyboardCode()
    {
    }

    public KeyboardCode(bool isVariant, string name, string parentLayoutCode)
    {
        Name = name;
        IsVariant = isVariant;
        ParentLayoutCode = parentLayoutCode;
    }

    /// <summary>
    /// Cryptic code identifying the keyboard layout. For example en_US for US layout
    /// </summary>
    [JsonPropertyName("name")]
    [Required(AllowEmptyStrings = true)]
    public string Name { get; init; }

    /// <summary>
    /// True if this is a variant layout, e.g. enhanced, extended. This means a parent layout is available.
    /// </summary>
    [JsonPropertyName("isVariant")]
    public bool IsVariant { get; init; }

    /// <summary>
    /// Name of the parent layout keycode. Will be null if isVariant is false
    /// </summary>
    [JsonPropertyName("parentLayoutCode")]
    public string ParentLayoutCode { get; init; }

    public override bool Equals(object other) => Equals(other as KeyboardCode);

    public bool Equals(KeyboardCode other) => other is not null && (ReferenceEquals(other, this) || other.Name == Name && other.IsVariant == IsVariant && other.ParentLayoutCode == ParentLayoutCode);

    public override int GetHashCode() => (Name, IsVariant, ParentLayoutCode).GetHashCode();

    public override string ToString() => $"{{ {nameof(Name)} = {Name}, {nameof(IsVariant)} = {IsVariant}, {nameof(ParentLayoutCode)} = {ParentLayoutCode ?? "(null)"} }}";
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv4Settings : IEquatable<IPv4Settings>
{
    [JsonConstructor]
    public IPv4Settings()
    {
    }

    public IPv4Settings(string address, AssignmentMethod addressAssignmentMethod, List<string> dnsServers, string gateway, string netMask)
    {
        AddressAssignmentMethod = addressAssignmentMethod;
        Address = address;
        NetMask = netMask;
        Gateway = gateway;
        DnsServers = dnsServers;
    }

    [JsonPropertyName("addressAssignmentMethod")]
    public AssignmentMethod AddressAssignmentMethod { get; init; }

    [JsonPropertyName("address")]
    [RegularExpression(@"^((25[0-5]|(2[0-4]|1\d|[1-9]|)\d)\.?\b){4}$")]
    public string Address { get; init; }

    [JsonPropertyName("netMask")]
    [RegularExpression(@"^((25[0-5]|(2[0-4]|1\d|[1-9]|)\d)\.?\b){4}$")]
    public string NetMask { get; init; }

    [JsonPropertyName("gateway")]
    [RegularExpression(@"^((25[0-5]|(2[0-4]|1\d|[1-9]|)\d)\.?\b){4}$")]
    public string Gateway { get; init; }

    [JsonPropertyName("dnsServers")]
    public List<string> DnsServers { get; init; }

    public override bool Equals(object other) => Equals(other as IPv4Settings);

    /// <summary>
    /// As for IPv6Settings, automatic settings are equal whatever their other members hold.
    /// </summary>
    public bool Equals(IPv4Settings other)
    {
        bool equal = other is not null && (ReferenceEquals(other, this) || other.AddressAssignmentMethod == AddressAssignmentMethod);
        if (equal && AddressAssignmentMethod == AssignmentMethod.Automatic)
        {
            return true;
        }

        equal = equal && other.Address == Address && other.NetMask == NetMask && other.Gateway == Gateway;
        if (equal)
        {
            equal = other.DnsServers is not null && DnsServers is not null ? DnsServers.ContentEqual(other.DnsServers) : ReferenceEquals(other.DnsServers, DnsServers);
        }

        return equal;
    }

    public override int GetHashCode()
    {
        return AddressAssignmentMethod == AssignmentMethod.Automatic ? AddressAssignmentMethod.GetHashCode() : (AddressAssignmentMethod, Address, NetMask, Gateway).GetHashCode();
    }

    public override string ToString()
    {
        return AddressAssignmentMethod == AssignmentMethod.Manual
            ? $"{{ {nameof(AddressAssignmentMethod)} = {AddressAssignmentMethod}, {nameof(Address)} = {Address}, {nameof(NetMask)} = {NetMask}, {nameof(Gateway)} = {Gateway}, {nameof(DnsServers)} = [{string.Join(',', DnsServers ?? Enumerable.Empty<string>())}] }}"
            : $"{{ {nameof(AddressAssignmentMethod)} = {AddressAssignmentMethod} }}";
    }
}

[GeneratedCode("NJsonSchema", "14.0.8.0 (NJsonSchema v11.0.1.0 (Newtonsoft.Json v13.0.0.0))")]
public class IPv4Status : IEquatable<IPv4Status>
{
    [JsonConstructor]
    public IPv4Status()
    {
    }

    public IPv4Status(string address, string gateway, string netMask)
    {
        Address = address;
        Gateway = gateway;
        NetMask = netMask;
    }

    [JsonPropertyName("address")]
    public string Address { get; init; }

    [JsonPropertyName("netMask")]
    public string NetMask { get; init; }

    [JsonPropertyName("gateway")]
    public string Gateway { get; init; }

    public override bool Equals(object other) => Equals(other as IPv4Status);

    public bool Equals(IPv4Status other) => other is not null && (ReferenceEquals(other, this) || other.Address == Address && other.NetMask == NetMask && other.Gateway == Gateway);

    public override int GetHashCode() => (Address, NetMask, Gateway).GetHashCode();

    public override string ToString() => $"{{ {nameof(Address)} = {Address}, {nameof(NetMask)} = {NetMask}, {nameof(Gateway)} = {Gateway} }}";
}
