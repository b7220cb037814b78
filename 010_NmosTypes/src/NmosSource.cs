/*
 * Extends the shared resource fields with a source's grain rate, capabilities, device, parents,
 * clock, format, audio channels and event type, each under its JSON name and left out while null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace NmosTypes;

public record NmosSource : NmosResource
{
    [JsonPropertyName("grain_rate")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public NmosRate? GrainRate { get; set; }

    [JsonPropertyName("caps")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Dictionary<string, List<string>>? Capabilities { get; set; }

    [JsonPropertyName("device_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? DeviceId { get; set; }

    /// <summary>
    /// Only null omits this property; an empty parents list is written as [].
    /// </summary>
    [JsonPropertyName("parents")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<string>? Parents { get; set; }

    [JsonPropertyName("clock_name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? ClockName { get; set; }

    [JsonPropertyName("format")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Format { get; set; }

    /// <summary>
    /// Each NmosAudioChannel element is written as its own object and drops its own unset label or
    /// symbol.
    /// </summary>
    [JsonPropertyName("channels")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<NmosAudioChannel>? AudioChannels { get; set; }

    [JsonPropertyName("event_type")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? EventType { get; set; }
}
