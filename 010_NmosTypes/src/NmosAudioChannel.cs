/*
 * Describes one audio channel as a JSON object whose label and symbol are written only when set.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;

public record NmosAudioChannel
{
    [JsonPropertyName("label")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Label { get; set; }

    [JsonPropertyName("symbol")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Symbol { get; set; }
}
