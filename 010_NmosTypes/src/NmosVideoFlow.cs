/*
 * Holds the video fields that NmosVideoFlowRaw and NmosVideoFlowCoded inherit, while those records
 * add media_type themselves. Every field here is nullable and is omitted from the written JSON
 * when null.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;
public record NmosVideoFlow : NmosFlow
{
    [JsonPropertyName("format")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Format { get; set; }

    [JsonPropertyName("frame_width")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? FrameWidth { get; set; }

    [JsonPropertyName("frame_height")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public int? FrameHeight { get; set; }

    [JsonPropertyName("interlace_mode")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? InterlaceMode { get; set; }

    [JsonPropertyName("colorspace")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Colorspace { get; set; }

    [JsonPropertyName("transfer_characteristic")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? TransferCharacteristic { get; set; }
}
