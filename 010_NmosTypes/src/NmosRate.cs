/*
 * A rate given as a numerator over a denominator.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosRate
{
    [JsonPropertyName("numerator")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? Numerator { get; set; }

    [JsonPropertyName("denominator")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int Denominator { get; set; } = 1;
}
