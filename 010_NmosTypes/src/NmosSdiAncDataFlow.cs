/*
 * Extends NmosFlow with format, media_type and a DID_SDID list, each omitted from the written JSON
 * when null.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosSdiAncDataFlow : NmosFlow
{
    public static readonly string ValidMediaType = "video/smpte291";

    [JsonPropertyName("format")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Format { get; set; }

    [JsonPropertyName("media_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? MediaType { get; set; }

    [JsonPropertyName("DID_SDID")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosDataIdentificationWord>? DataIdentificationWords { get; set; }
}
