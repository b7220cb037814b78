using SignalR.Attributes;

namespace InternalTypes.Nmos;

[SignalRPublicName("internal.infos.nmos.registry")]
public record NmosRegistryServerInformation
{
    public NmosRegistryServerInformation()
    {
    }

    /// <summary>
    /// The information for the query API of an NMOS registry.
    /// </summary>
    public NmosRegistryServiceInformation? Query { get; init; }

    /// <summary>
    /// The information for the registration API of an NMOS registry.
    /// </summary>
    public NmosRegistryServiceInformation? Registration { get; init; }

    /// <summary>
    /// <para>Get the status using the newest version information that is available for this service information.</para>
    /// </summary>
    public NmosRegistryServerStatus GetStatusFromLatestVersion()
    {
        // A missing Query or Registration yields a null entry in the status, not an error. Each
        // service picks its own newest version, so the two may differ.
        return new NmosRegistryServerStatus
        {
            Query = Query?.GetStatusFromLatestVersion(),
            Registration = Registration?.GetStatusFromLatestVersion()
        };
    }

    /// <summary>
    /// <para>Get the status using the provided version for the service information.</para>
    /// </summary>
    /// <param name="version">API version to use.</param>
    public NmosRegistryServerStatus GetStatusFromVersion(NmosApiVersion version)
    {
        // The same version is applied to both services. A missing service still gives a null
        // entry.
        return new NmosRegistryServerStatus
        {
            Query = Query?.GetStatusFromVersion(version),
            Registration = Registration?.GetStatusFromVersion(version)
        };
    }
}
