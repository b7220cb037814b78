/*
 * Extends the shared resource fields with a sender's device, flow, manifest link, transport,
 * interface bindings, capabilities and nested subscription, all written under snake_case JSON
 * names and dropped while null.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace NmosTypes;

public record NmosSender : NmosResource
{
    [JsonPropertyName("device_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? DeviceId { get; set; }

    [JsonPropertyName("flow_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? FlowId { get; set; }

    [JsonPropertyName("manifest_href")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? ManifestHRef { get; set; }

    [JsonPropertyName("transport")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Transport { get; set; }

    /// <summary>
    /// An empty list is not the default value, so it is still written as [].
    /// </summary>
    [JsonPropertyName("interface_bindings")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public List<string>? InterfaceBindings { get; set; }

    [JsonPropertyName("caps")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public Dictionary<string, List<string>>? Capabilities { get; set; }

    /// <summary>
    /// Written as a nested object that follows NmosReceiverSubscription's own rules for omitting
    /// fields.
    /// </summary>
    [JsonPropertyName("subscription")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public NmosReceiverSubscription? Subscription { get; set; }
}
