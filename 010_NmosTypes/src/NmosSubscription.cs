/*
 * Describes a subscription as a JSON object whose snake_case keys are set by System.Text.Json
 * attributes. Each property is left out on write while it holds its default: null for the nullable
 * ones, zero for MaxUpdateRate.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace NmosTypes;

public record NmosSubscription()
{
    [JsonPropertyName("id"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Id { get; set; }

    [JsonPropertyName("ws_href"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? WebSocketHref { get; set; }

    /// <summary>
    /// Being a plain uint, a value of 0 is never written, so it reads back the same as a missing
    /// key.
    /// </summary>
    [JsonPropertyName("max_update_rate_ms"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public uint MaxUpdateRate { get; set; }

    /// <summary>
    /// Nullable, so false is still written; only null drops the key.
    /// </summary>
    [JsonPropertyName("persist"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? ShouldPersist { get; set; }

    [JsonPropertyName("secure"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? IsSecure { get; set; }
    
    [JsonPropertyName("resource_path"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? ResourcePath { get; set; }

    /// <summary>
    /// Only null is omitted; an empty dictionary is written as {}.
    /// </summary>
    [JsonPropertyName("params"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Dictionary<string,string>? Parameters { get; set; }

    [JsonPropertyName("authorization"), JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? RequiresAuth { get; set; }
}
