/*
 * A coded video flow whose static ValidMediaTypes lists the two accepted values. MediaType itself
 * is not checked against that list.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosVideoFlowCoded : NmosVideoFlow
{
    public static readonly string[] ValidMediaTypes = { "video/H264", "video/vc2" };

    [JsonPropertyName("media_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? MediaType { get; set; }
}
