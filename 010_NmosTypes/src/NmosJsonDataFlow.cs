/*
 * Extends NmosFlow with format, media_type and event_type fields, and each one is dropped from the
 * written JSON while it is null.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosJsonDataFlow : NmosFlow
{
    /// <summary>
    /// Being static, it is not serialized, and MediaType is not checked against it here.
    /// </summary>
    public static readonly string ValidMediaType = "application/json";

    [JsonPropertyName("format")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Format { get; set; }

    [JsonPropertyName("media_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? MediaType { get; set; }

    [JsonPropertyName("event_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? EventType { get; set; }
}
