using System.Text.Json.Serialization;

namespace NmosTypes;

/// <summary>
/// An IS-04 Device of a Node, with its senders, receivers and control endpoints.
/// </summary>
public record NmosDevice : NmosResource
{
    [JsonPropertyName("type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Type { get; set; }

    [JsonPropertyName("node_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? NodeId { get; set; }

    [JsonPropertyName("senders")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<string>? Senders { get; set; }

    [JsonPropertyName("receivers")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<string>? Receivers { get; set; }

    [JsonPropertyName("controls")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosDeviceControl>? Controls { get; set; }
}

/// <summary>
/// A control endpoint of a <see cref="NmosDevice"/> (e.g. its IS-05 Connection API).
/// </summary>
public record NmosDeviceControl
{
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
