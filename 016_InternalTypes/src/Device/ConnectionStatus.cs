/*
 * Reports whether a connection is active and the status of each of its stream connections.
 */
using InternalTypes.Streaming;
using SignalR.Attributes;

namespace InternalTypes.Device;

[SignalRPublicName("internal.status.connection")]
public record ConnectionStatus
{
    public bool IsActive { get; init; }
    public List<StreamConnectionBase> AllStreamConnectionStatus { get; init; } = new();
}
