using System.Text.Json.Serialization;

namespace NmosTypes;

/// <summary>
/// Fields every IS-04 flow has; the format-specific ones are on the derived flows. Not abstract, so
/// a flow list from the Query API reads into it.
/// </summary>
public record NmosFlow : NmosResource
{
    [JsonPropertyName("grain_rate")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public NmosRate? GrainRate { get; set; }

    [JsonPropertyName("source_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? SourceId { get; set; }

    [JsonPropertyName("device_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? DeviceId { get; set; }

    [JsonPropertyName("parents")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<string>? Parents { get; set; }
}
