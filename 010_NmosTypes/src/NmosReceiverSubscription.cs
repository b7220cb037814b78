/*
 * Maps a receiver id and active flag to JSON, omitting nulls; an explicit false for active is
 * still written.
 */
using System.Text.Json.Serialization;

namespace NmosTypes;

public record NmosReceiverSubscription
{
    [JsonPropertyName("receiver_id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public string? Id { get; set; }

    [JsonPropertyName("active")]
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
    public bool? IsActive { get; set; }
}
