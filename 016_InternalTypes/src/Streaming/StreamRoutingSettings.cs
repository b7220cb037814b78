/*
 * Carries a stream's routing scheme with optional primary and redundancy addresses and ports, each
 * defaulting to null.
 */
using SignalR.Attributes;

namespace InternalTypes.Streaming;

[SignalRPublicName("internal.settings.streaming.routing")]
public record StreamRoutingSettings(
    RoutingScheme Scheme,
    string? Address = null,
    int? Port = null,
    string? RedundancyAddress = null,
    int? RedundancyPort = null)
{
    public StreamRoutingSettings(RoutingScheme scheme) : this(scheme, null, null, null, null) { }

    /// <summary>
    /// The parameterless form picks RoutingScheme.UnicastAuto.
    /// </summary>
    public StreamRoutingSettings() : this(RoutingScheme.UnicastAuto) { }
}
