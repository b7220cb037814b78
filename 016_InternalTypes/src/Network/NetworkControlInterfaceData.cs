/*
 * Message carrying which connector serves as the control interface.
 */
using SignalR.Attributes;

namespace InternalTypes.Network;

[SignalRPublicName("internal.settings.network.control")]
public record NetworkControlInterfaceData
{
    public NetworkConnector ControlConnector { get; init; }
}
