namespace NmosTypes;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// Application layer network endpoint for connections/communication with an NMOS Node
/// (i.e. via the NMOS Node APIs).
/// </summary>
public record NmosNodeApiEndpoint {
    [JsonPropertyName("host")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Host { get; set; }
    
    /// <summary>
    /// A JSON port outside 0–65535, or one that is not an integer, fails deserialization with a
    /// JsonException rather than being clamped.
    /// </summary>
    [JsonPropertyName("port")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public ushort? Port { get; set; }
    
    [JsonPropertyName("protocol")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Protocol { get; set; }
    
    /// <summary>
    /// The default of a nullable member is null, so false is still written as "authorization":
    /// false. Only an unset value is left out.
    /// </summary>
    [JsonPropertyName("authorization")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? RequiresAuth { get; set; }
}

/// <summary>
/// Reference clock of an associated NMOS Node (i.e. PTP/GMID/Version, and lock status).
/// See <see cref="NmosNode.Clocks"/>.
/// </summary>
public record NmosNodeClock {
    [JsonPropertyName("name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Name { get; set; }
    
    [JsonPropertyName("ref_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? RefType { get; set; }
    
    /// <summary>
    /// A false value for either flag is serialized, so a missing key means only that the value was
    /// never set.
    /// </summary>
    [JsonPropertyName("traceable")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? IsTraceable { get; set; }
    
    [JsonPropertyName("version")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Version { get; set; }
    
    [JsonPropertyName("gmid")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Gmid { get; set; }
    
    [JsonPropertyName("locked")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? IsLocked { get; set; }
}

/// <summary>
/// Metadata about a particular network interface port of an NMOS Node (i.e. matching
/// an LLDP interface data record, obtained by some similar mechanism).
/// See <see cref="NmosNode.Interfaces"/>.
/// </summary>
public record NmosNodeInterface {
    [JsonPropertyName("name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Name { get; set; }
    
    [JsonPropertyName("chassis_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? ChassisId { get; set; }
    
    [JsonPropertyName("port_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? PortId { get; set; }
}

/// <summary>
/// API endpoint provided by an NMOS Node (See <see cref="NmosNode.Services"/>).
/// </summary>
public record NmosNodeService {
    [JsonPropertyName("href")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Href { get; set; }
    
    [JsonPropertyName("type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Type { get; set; }
    
    [JsonPropertyName("authorization")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? RequiresAuth { get; set; }
}

/// <summary>
/// An NMOS Receiver registered on one of the Node's APIs.
/// See <see cref="NmosNode.Receivers"/>.
/// </summary>
public record NmosReceiver : NmosResource {
    [JsonPropertyName("device_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? DeviceId { get; set; }
    
    [JsonPropertyName("format")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Format { get; set; }
    
    [JsonPropertyName("transport")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Transport { get; set; }
    
    /// <summary>
    /// An empty list is still written as []. Only null leaves the key out.
    /// </summary>
    [JsonPropertyName("interface_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<string>? InterfaceBindings { get; set; }
    
    /// <summary>
    /// Each capability must map to a JSON array of strings, and any other value shape makes
    /// deserialization throw. An empty dictionary is still written as {}, since only null is
    /// skipped.
    /// </summary>
    [JsonPropertyName("caps")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Dictionary<string, List<string>>? Capabilities { get; set; }
    
    [JsonPropertyName("subscription")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public NmosSenderSubscription? Subscription { get; set; }
}

/// <summary>
/// Sender that a <see cref="NmosReceiver"/> is currently subscribed to. An empty
/// reference implies no active sender.
/// See <see cref="NmosReceiver.Subscription"/>, and the Receiver Status API.
/// </summary>
public record NmosSenderSubscription {
    /// <summary>
    /// Only null counts as the default here, so a null Id drops the "sender_id" key entirely
    /// instead of writing JSON null. An empty string is still written.
    /// </summary>
    [JsonPropertyName("sender_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Id { get; set; }
    
    /// <summary>
    /// As with the other bool? members, false is written and only null is left out.
    /// </summary>
    [JsonPropertyName("active")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? IsActive { get; set; }
}
