using System.Text.Json.Serialization;

namespace NmosTypes;

/// <summary>
/// One DID/SDID pair of an SDI ancillary data flow, each a hex byte such as "0x41".
/// </summary>
public record NmosDataIdentificationWord
{
    [JsonPropertyName("DID")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Did { get; set; }

    [JsonPropertyName("SDID")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Sdid { get; set; }
}
