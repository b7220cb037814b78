/*
 * Immutable record that pairs video bandwidth settings with an index; both must be set when the
 * object is created.
 */
using SignalR.Attributes;


// ReSharper disable CheckNamespace
namespace InternalTypes.Streaming;


[SignalRPublicName("internal.settings.streaming.quality")]
public record CompleteVideoBandwidthSettings
{
	public required int Index { get; init; }
	public required VideoBandwidthSettings BandwidthSettings { get; init; }
}
