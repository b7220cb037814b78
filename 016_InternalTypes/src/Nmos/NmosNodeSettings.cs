using InternalTypes.Network;
using SignalR.Attributes;

namespace InternalTypes.Nmos;

/// <summary>
/// Settings for the NMOS node interface. Determines network socket to listen on for NMOS requests.
/// </summary>
[SignalRPublicName("internal.settings.nmos.node")]
public record NmosNodeSettings
{
    private const int DefaultNmosPort = 5051;

    /// <summary>
    /// Port defaults to 5051 unless set in an initializer. ConnectorOverride stays null, which
    /// means the default IP address is used.
    /// </summary>
    public NmosNodeSettings()
    {
        Port = DefaultNmosPort;
    }

    /// <summary>
    /// Port for the listen for NMOS node requests.
    /// </summary>
    public int Port { get; init; }

    /// <summary>
    /// NMOS Node will be configured to use the IP address from this adapter. Use a default IP address if this value is null.
    /// </summary>
    public NetworkConnector? ConnectorOverride { get; init; }
}
