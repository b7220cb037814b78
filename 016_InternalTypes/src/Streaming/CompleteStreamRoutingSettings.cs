/*
 * Immutable record that pairs routing settings with a stream type and index; all three must be set
 * when the object is created.
 */
using SignalR.Attributes;


// ReSharper disable CheckNamespace
namespace InternalTypes.Streaming;


[SignalRPublicName("internal.settings.streaming.routing")]
public record CompleteStreamRoutingSettings
{
	public required StreamType Type { get; init; }
	public required int Index { get; init; }
	public required StreamRoutingSettings Settings { get; init; }
}
