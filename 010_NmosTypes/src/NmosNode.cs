using System.Text.Json.Serialization;

namespace NmosTypes;

/// <summary>
/// An IS-04 Node: the host of the devices, with its Node API and reference clocks.
/// </summary>
public record NmosNode : NmosResource
{
    [JsonPropertyName("href")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Href { get; set; }

    [JsonPropertyName("hostname")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Hostname { get; set; }

    [JsonPropertyName("api")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public NmosNodeApi? Api { get; set; }

    [JsonPropertyName("caps")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Dictionary<string, List<string>>? Capabilities { get; set; }

    [JsonPropertyName("services")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosNodeService>? Services { get; set; }

    [JsonPropertyName("clocks")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosNodeClock>? Clocks { get; set; }

    [JsonPropertyName("interfaces")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosNodeInterface>? Interfaces { get; set; }
}

/// <summary>
/// The Node API of a <see cref="NmosNode"/>: its versions (e.g. "v1.3") and where it listens.
/// </summary>
public record NmosNodeApi
{
    [JsonPropertyName("versions")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<string>? Versions { get; set; }

    [JsonPropertyName("endpoints")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosNodeApiEndpoint>? Endpoints { get; set; }
}
