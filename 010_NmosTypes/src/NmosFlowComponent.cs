/*
 * Describes one component of a flow as the JSON fields name, width, height and bit_depth. Every
 * property is nullable, so any value left null is left out when the record is serialized.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosFlowComponent
{
    [JsonPropertyName("name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Name { get; set; }

    [JsonPropertyName("width")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? Width { get; set; }

    [JsonPropertyName("height")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? Height { get; set; }

    [JsonPropertyName("bit_depth")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? BitDepth { get; set; }
}
