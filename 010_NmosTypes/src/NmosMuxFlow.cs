/*
 * Extends NmosFlow with optional format and media_type fields, each omitted from the written JSON
 * when null. ValidMediaType is a static constant and is not serialized.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosMuxFlow : NmosFlow
{
    public static readonly string ValidMediaType = "video/SMPTE2022-6";

    [JsonPropertyName("format")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Format { get; set; }

    [JsonPropertyName("media_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? MediaType { get; set; }
}
