/*
 * A raw video flow that adds media_type and a components list, both omitted from the written JSON
 * when null.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosVideoFlowRaw : NmosVideoFlow
{
    public static readonly string ValidMediaType = "video/raw";

    [JsonPropertyName("media_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? MediaType { get; set; }

    [JsonPropertyName("components")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosFlowComponent>? Components { get; set; }
}
