/*
 * Base record whose five common fields System.Text.Json writes alongside the fields of derived
 * records such as NmosSender and NmosSource; each field is left out of the output while it is
 * null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace NmosTypes;

public abstract record NmosResource
{
    [JsonPropertyName("label")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Label { get; set; }

    [JsonPropertyName("description")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Description { get; set; }

    [JsonPropertyName("version")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Version { get; set; }

    [JsonPropertyName("id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Id { get; set; }

    /// <summary>
    /// An empty dictionary is not the default value, so it is still written as {}.
    /// </summary>
    [JsonPropertyName("tags")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Dictionary<string, List<string>>? Tags { get; set; }
}
