using InternalTypes.Network;
using SignalR.Attributes;

namespace InternalTypes.Nmos;

[SignalRPublicName("internal.status.nmos.node")]
public record NmosNodeStatus
{
    /// <summary>
    /// Without SetsRequiredMembers, every construction must set IsRegistered in an initializer.
    /// NetworkConnectorId is left at its type's default.
    /// </summary>
    public NmosNodeStatus()
    {
        // -1 means no port is known, since valid port numbers are never negative.
        PortNumber = -1;
        NodeName = string.Empty;
        NodeDescription = string.Empty;
        DeviceName = string.Empty;
        DeviceDescription = string.Empty;
    }

    /// <summary>
    /// The NMOS Node is active and registered to a registry server.
    /// </summary>
    public required bool IsRegistered { get; init; }

    /// <summary>
    /// The Network connector being used.
    /// </summary>
    public NetworkConnector NetworkConnectorId { get; init; }

    /// <summary>
    /// The port being used to listen for NMOS requests.
    /// </summary>
    public int PortNumber { get; init; }

    /// <summary>
    /// The NMOS Node name.
    /// </summary>
    public string NodeName { get; init; }

    /// <summary>
    /// The NMOS Node's description string.
    /// </summary>
    public string NodeDescription { get; init; }

    /// <summary>
    /// The NMOS Device associated with this NMOS Node.
    /// </summary>
    public string DeviceName { get; init; }

    /// <summary>
    /// The NMOS Device's description string.
    /// </summary>
    public string DeviceDescription { get; init; }
}
